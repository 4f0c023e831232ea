/*
 * Sets the PlayerPrefs flag "itemislock" plus itemIndex to 1 when the node completes.
 */
using UnityEngine;

public class CQONItemTuJian : NodeCompleteAction
{
    public int itemIndex;

    public override string GetTypeName()
    {
        return "沙雕系/解锁道具图鉴";
    }

    public override void OnComplete()
    {
        PlayerPrefs.SetInt("itemislock" + itemIndex, 1);
        FinishActing = true;
    }
}
