/*
 * Shows a black screen through GameSceneManager, passing the observables of the optional in-screen
 * and after-finish nodes (null when unset). The action finishes only when that awaited call
 * returns.
 */
using UnityEngine;
using Zenject;
using System;
using UniRx;

public class BlackScreenAction : NodeCompleteAction
{
    public NodeController ActionInBlackScreen;
    public NodeController ActionAfterFinish;
    public float FadeTime;
    [Inject] private GameSceneManager _gsm;

    public override string GetTypeName() => "黑屏";

    public override async void OnComplete()
    {
        await _gsm.ShowBlackScreen(ActionInBlackScreen ? ActionInBlackScreen.GetObservable() : null,
            ActionAfterFinish ? ActionAfterFinish.GetObservable() : null, FadeTime);
        FinishActing = true;
    }
}
