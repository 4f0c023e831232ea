/*
 * Clears BagCon's shared ismove flag when the node completes; CqConOn sets it back.
 */
using UnityEngine;

public class CqConOff : NodeCompleteAction
{
    public override string GetTypeName()
    {
        return "沙雕系/禁止场景移动操作";
    }

    public override void OnComplete()
    {
        BagCon.instance.ismove = false;
        FinishActing = true;
    }
}
