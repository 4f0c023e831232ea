/*
 * Completion action that writes on/off flags by ID instead of touching objects. Unique IDs go to
 * system data, and the others go to temp data under their save slot. ReSetActivation then makes
 * the scene re-read these flags, so the writes must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class ActivationWithKeyAction : NodeCompleteAction 
{
    [Inject] private SQLHandler _sh;
    [Inject] private GameSceneManager _gsm;
    public List<IDRecorder> ActiveIds;
    public List<IDRecorder> DeactiveIds;//使用ID值来激活/隐藏物体。

    public override string GetTypeName() => "物体操作/使用ID激活或隐藏物体";

    public override void OnComplete()
    {
        foreach (var i in ActiveIds)
        {
            if (i.IsUnique) _sh.SetSystemData(i.ID, true);
            else _sh.SetTempData(i.ID, true, i.SaveSlotID);
        }
        foreach (var i in DeactiveIds)
        {
            if (i.IsUnique) _sh.SetSystemData(i.ID, false);
            else _sh.SetTempData(i.ID, false, i.SaveSlotID);
        }
        _gsm.ReSetActivation();
        FinishActing = true;
    }
}
