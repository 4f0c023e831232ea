/*
 * Opens the given feature object through GameSceneManager and finishes when that awaited show
 * completes.
 */
using System;
using UnityEngine;
using Zenject;

public class ShowFeatureAction : NodeCompleteAction
{
    [Inject] private GameSceneManager _gsm;
    public GameObject feature;//特写UI
    public override string GetTypeName() => "特写/打开特写";

    public override async void OnComplete()
    {
        await _gsm.ShowFeature(feature);
        FinishActing = true;
    }
}
