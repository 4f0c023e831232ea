/*
 * On node completion, fires the animator trigger named triname on ani and marks the action
 * finished at once, without waiting for the animation to play.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class CQplayTriAni : NodeCompleteAction
{
    public Animator ani;
    public string triname;
    public override string GetTypeName()
    {
        return "沙雕系/播放AniTri动画";
    }

    public override void OnComplete()
    {
        ani.SetTrigger(triname);
        FinishActing = true;
    }
}
