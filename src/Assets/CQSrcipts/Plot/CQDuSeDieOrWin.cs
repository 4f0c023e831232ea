/*
 * Plot-node action that sets BagCon.duseDieOrWin to isOn; while that flag is true, CQDieOrYes
 * holds back its failure.
 */
using UnityEngine;

public class CQDuSeDieOrWin : NodeCompleteAction
{
    public bool isOn;
    public override string GetTypeName()
    {
        return "沙雕系/打开或关闭堵塞死亡胜利";
    }

    public override void OnComplete()
    {
        if (isOn)
        {
            BagCon.instance.duseDieOrWin = true;
        }
        else
        {
            BagCon.instance.duseDieOrWin = false;
        }
        FinishActing = true;
    }
}
