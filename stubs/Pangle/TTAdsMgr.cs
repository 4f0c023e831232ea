// Stand-in for the game's Pangle (穿山甲, ByteDance) ad manager over the Pangle SDK (an ad service, not rebuilt):
// loads its ads when created; showing logs, consumes the ad and, on the next frame, calls ADManager back as the
// SDK's close/reward events would and loads the next one.
using UnityEngine;

public class TTAdsMgr
{
    readonly ADManager adm;
    bool bannerLoaded, interstitialLoaded, rewardLoaded;

    TTAdsMgr(ADManager adm) { this.adm = adm; }

    /// <summary>
    /// All three ads count as loaded at once here; the Pangle SDK loads them over the network, and
    /// a load can fail.
    /// </summary>
    public static TTAdsMgr Create(ADManager adm)
    {
        var m = new TTAdsMgr(adm);
        Debug.Log("[Pangle] initialised");
        m.bannerLoaded = m.interstitialLoaded = m.rewardLoaded = true;
        Debug.Log("[Pangle] banner, interstitial and reward video loaded");
        return m;
    }

    public bool IsBannerLoadReady() => bannerLoaded;
    public bool IsInterstitialLoadReady2() => interstitialLoaded;
    public bool IsRewardAdLoadReady() => rewardLoaded;

    public void ShowBannerAd() => Debug.Log(bannerLoaded ? "[Pangle] banner shown" : "[Pangle] banner not loaded");
    public void HideBannerAd() => Debug.Log("[Pangle] banner hidden");

    public void ShowIntertertalAd2()
    {
        if (!interstitialLoaded) { Debug.Log("[Pangle] interstitial not loaded"); return; }
        interstitialLoaded = false;
        Debug.Log("[Pangle] show interstitial");
        Host.Post(() => { Debug.Log("[Pangle] interstitial closed"); adm.OnInterstitialClose(); interstitialLoaded = true; });
    }

    public void ShowRewardAd()
    {
        if (!rewardLoaded) { Debug.Log("[Pangle] reward video not loaded"); return; }
        rewardLoaded = false;
        Debug.Log("[Pangle] show reward video");
        Host.Post(() => { Debug.Log("[Pangle] reward video watched: rewarded"); adm.OnRewardVideoFinish(); rewardLoaded = true; });
    }
}
