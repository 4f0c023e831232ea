/*
 * Hides every object for InactiveDelay milliseconds, then shows them again and finishes. The node
 * therefore waits out the whole gap.
 */
using System;
using UnityEngine;
using UniRx;
using System.Threading.Tasks;

public class TempDisableAction : NodeCompleteAction
{
    public int InactiveDelay;
    public GameObject[] gos;
    public override string GetTypeName() => "物体操作/临时隐藏物体";
    public override async void OnComplete()
    {
        Array.ForEach(gos, n => n.SetActive(false));
        await Task.Delay(InactiveDelay);
        Array.ForEach(gos, n => n.SetActive(true));
        FinishActing = true;
    }
}
