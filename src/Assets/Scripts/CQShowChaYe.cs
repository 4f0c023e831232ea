/*
 * On node completion, shows an interstitial ad through the injected ADManager only if one is
 * ready, then marks the action finished either way, so a missing ad never holds up the flow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using Zenject;

public class CQShowChaYe : NodeCompleteAction
{
    [Inject] private ADManager adm;
    public override string GetTypeName()
    {
        return "显示插页广告";
    }

    public override void OnComplete()
    {
        if (adm.IsInterstitialReady)
        {
            adm.ShowIntersect();
        }
        FinishActing = true;
    }
}
