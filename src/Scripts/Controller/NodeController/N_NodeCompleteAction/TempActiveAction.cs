/*
 * Activates every object, waits InactiveDelay milliseconds, deactivates them again and only then
 * finishes; e.g. 1500 keeps them active for 1.5 s.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class TempActiveAction : NodeCompleteAction
{
    public int InactiveDelay;
    public GameObject[] gos;
    public override string GetTypeName() => "物体操作/临时激活物体";
    public override async void OnComplete()
    {
        Array.ForEach(gos, n => n.SetActive(true));
        await Task.Delay(InactiveDelay);
        Array.ForEach(gos, n => n.SetActive(false));
        FinishActing = true;
    }
}
