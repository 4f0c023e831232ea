// Stand-in for the Unity Ads SDK (an ad service, not rebuilt): logs what it is asked to show and, like the service,
// reports a shown ad as finished to the ShowOptions callback on the next frame. Ready once initialised.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static string _gameId;
        public static bool isInitialized => _gameId != null;

        public static void Initialize(string gameId, bool testMode)
        {
            _gameId = gameId ?? "";
            Debug.Log("[Unity Ads] Initialize gameId=" + gameId + " testMode=" + testMode);
        }

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId) => Show(placementId, null);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[Unity Ads] Show " + placementId + (result == ShowResult.Finished ? "" : " failed: not initialised"));
            var callback = showOptions?.resultCallback;
            if (callback != null) Host.Post(() => callback(result));
        }

        public static class Banner
        {
            public static void Show(string placementId) => Debug.Log("[Unity Ads] Banner.Show " + placementId + (isInitialized ? "" : " failed: not initialised"));
            public static void Hide(bool destroy) => Debug.Log("[Unity Ads] Banner.Hide destroy=" + destroy);
        }
    }
}
