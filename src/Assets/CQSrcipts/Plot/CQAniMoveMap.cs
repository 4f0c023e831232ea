/*
 * Plot-node action that calls MoveGame with moveTo and time on the move controller held by BagCon,
 * then finishes.
 */
using UnityEngine;

public class CQAniMoveMap : NodeCompleteAction
{
    public int moveTo;
    public float time;
    public override string GetTypeName()
    {
        return "沙雕系/定位到地图页面";
    }

    public override void OnComplete()
    {
        BagCon.instance.gmc.MoveGame(moveTo, time);
        FinishActing = true;
    }
}
