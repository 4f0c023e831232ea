/*
 * Sets BagCon's shared ismove flag to true when the node completes, undoing CqConOff.
 */
using UnityEngine;

public class CqConOn : NodeCompleteAction
{
    public override string GetTypeName()
    {
        return "沙雕系/开启场景移动操作";
    }

    public override void OnComplete()
    {
        BagCon.instance.ismove = true;
        FinishActing = true;
    }
}
