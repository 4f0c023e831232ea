/*
 * When its node completes, moves target to the fixed local position pos, relative to its parent,
 * and marks the action finished in the same call.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class CQSetPos : NodeCompleteAction
{
    public Transform target;
    public Vector3 pos;
    public override string GetTypeName()
    {
        return "沙雕系/设置物体位置";
    }

    public override void OnComplete()
    {
        target.localPosition = pos;
        FinishActing = true;
    }
}
