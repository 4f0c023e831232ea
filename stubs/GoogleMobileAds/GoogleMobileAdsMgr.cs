// Stand-in for the game's Google Mobile Ads (AdMob) manager over the Google SDK (an ad service, not rebuilt):
// a request loads that ad at once and marks it ready on ADManager; showing logs, consumes the ad and, on the next
// frame, calls ADManager back as the SDK's close/reward events would and requests the next one.
using UnityEngine;

public class GoogleMobileAdsMgr
{
    public class BannerView
    {
        public void Show() => Debug.Log("[Google Ads] banner shown");
        public void Hide() => Debug.Log("[Google Ads] banner hidden");
    }

    readonly ADManager adm;
    public BannerView bannerView = new BannerView();

    public GoogleMobileAdsMgr(ADManager adm) { this.adm = adm; Debug.Log("[Google Ads] initialised"); }

    public void RequestBanner()
    {
        Debug.Log("[Google Ads] request banner");
        adm.GoogleBannerReady = true;
        bannerView.Show(); // a loaded banner shows at its position
    }

    /// <summary>
    /// Loads at once and never fails here; the Google SDK loads over the network and can report a
    /// failed load.
    /// </summary>
    public void RequestInterstitial()
    {
        Debug.Log("[Google Ads] request interstitial: loaded");
        adm.GoogleInterstitialReady = true;
    }

    public void RequestRewardBasedVideo()
    {
        Debug.Log("[Google Ads] request reward video: loaded");
        adm.GoogleRewardVideoReady = true;
    }

    public void ShowInterstitial()
    {
        if (!adm.GoogleInterstitialReady) { Debug.Log("[Google Ads] interstitial not loaded"); return; }
        adm.GoogleInterstitialReady = false;
        Debug.Log("[Google Ads] show interstitial");
        Host.Post(() => { Debug.Log("[Google Ads] interstitial closed"); adm.OnInterstitialClose(); RequestInterstitial(); });
    }

    public void ShowRewardBasedVideo()
    {
        if (!adm.GoogleRewardVideoReady) { Debug.Log("[Google Ads] reward video not loaded"); return; }
        adm.GoogleRewardVideoReady = false;
        Debug.Log("[Google Ads] show reward video");
        Host.Post(() => { Debug.Log("[Google Ads] reward video watched: rewarded"); adm.OnRewardVideoFinish(); RequestRewardBasedVideo(); });
    }
}
