/*
 * When the node completes, it raises nowlockLevel in PlayerPrefs to index, never lowering it, and
 * sends a TalkingDataGA event only when the value rises.
 */
using UnityEngine;

public class CqOnLevel:NodeCompleteAction
{
    public int index;

    public override string GetTypeName()
    {
        return "沙雕系/解锁关卡";
    }

    public override void OnComplete()
    {
        if(index > PlayerPrefs.GetInt("nowlockLevel"))
        {
            PlayerPrefs.SetInt("nowlockLevel", index);
            TalkingDataGA.OnEvent("关卡"+index, new System.Collections.Generic.Dictionary<string, object>());
        }
        FinishActing = true;
    }
}
