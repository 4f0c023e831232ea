/*
 * Chooses and drives ad networks for banners, interstitials and rewarded videos, based on the
 * player's location. Zenject calls Initialize, which queues GetLocation on the CommandHandler.
 * GetLocation uses a cached location code, or fetches one through GetIP and then GetLocationCode,
 * before calling Init. Init starts the networks the chosen logic names and builds ordered
 * readiness lists. The Show methods poll every 500 ms until isInit is set and some listed network
 * is ready, then use the first ready one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Xml;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using Zenject;


public class ADManager : IInitializable
{
    /// <summary>
    /// Created only when the chosen logic lists 穿山甲 for some ad kind, so it stays null otherwise.
    /// </summary>
    private TTAdsMgr TTAdsMgr;
    public GoogleMobileAdsMgr GgAdsMgr;

    /// <summary>
    /// The reward callback for the pending rewarded video; it is cleared after being invoked, so
    /// one completion rewards at most once.
    /// </summary>
    Action onReward;

    public readonly ADLogicInfo ADLogic;
    public readonly ADInfo ADInfo;

    /// <summary>
    /// Set from the cache or the lookup before Init, and stays null when no location-based logic
    /// exists.
    /// </summary>
    string locationCode;

    [Inject]
    CommandHandler _ch;
    [Inject]
    SQLHandler _sh;


    /// <summary>
    /// Set at the very end of Init; the async Show methods spin on it, so they cannot use the
    /// readiness lists before they exist.
    /// </summary>
    bool isInit = false;

    /// <summary>
    /// Public so readiness can be set from outside; the 谷歌 entries of the readiness lists read
    /// these fields.
    /// </summary>
    public bool GoogleBannerReady = false;
    public bool GoogleInterstitialReady = false;
    public bool GoogleRewardVideoReady = false;


    /// <summary>
    /// Guards against overlapping calls while an async Show method is awaiting readiness.
    /// </summary>
    bool BannerLoading = false;
    bool BannerShowing = false;
    bool InterstitialLoading = false;
    bool RewardVideoLoading = false;

    /// <summary>
    /// Makes the direct Google banner request in ShowBanner happen at most once per ADManager.
    /// </summary>
    bool googleBannerRequested = false;

    /// <summary>
    /// Each entry pairs a network with a live readiness check, kept in the order the chosen logic
    /// lists them; that order is the priority used when several networks are ready.
    /// </summary>
    List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>> rewardReadyDic;
    public bool IsRewardVideoReady { get { return rewardReadyDic.Any(n => n.Value()); } }
    List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>> bannerReadyDic;
    public bool IsBannerReady { get { return bannerReadyDic.Any(n => n.Value()); } }
    List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>> interstitialReadyDic;
    public bool IsInterstitialReady { get { return interstitialReadyDic.Any(n => n.Value()); } }



    /// <summary>
    /// Remembered so HideBanner hides the banner through the network that showed it.
    /// </summary>
    ADLogicInfo.ADType showingBannerAdType;

    public ADManager(ADInfo info, ADLogicInfo logic)
    {
        ADLogic = logic;
        ADInfo = info;

    }

    /// <summary>
    /// Read from the "desAd" PlayerPrefs key; 1 makes ShowBanner and ShowIntersect return at once.
    /// </summary>
    public int isDesAd;

    /// <summary>
    /// isDesAd is refreshed on every call, but the rest runs only once; later calls after isInit is
    /// set do nothing else.
    /// </summary>
    public void Init()
    {
        isDesAd = PlayerPrefs.GetInt("desAd");
        if (!isInit)
        {
            MonoBehaviour.print("广告初始化");
            MonoBehaviour.print("判断地区：" + (locationCode == string.Empty ? "失败\n使用默认广告逻辑" : locationCode));
            ADLogicInfo.ADLogic curlogic;
            // A location entry whose LocationCode matches exactly wins; otherwise DefaultLogic is
            // used, including when the lookup was skipped or failed.
            if (ADLogic.LocationBasedLogic.Any(n => n.LocationCode == locationCode))
            {
                curlogic = ADLogic.LocationBasedLogic.First(n => n.LocationCode == locationCode).Logic;

            }
            else
            {
                curlogic = ADLogic.DefaultLogic;
            }


            // Union removes duplicates, so a network listed for several ad kinds is initialized
            // only once.
            foreach (var n in curlogic.BannerLogic
              .Union(curlogic.InterstitialLogic)
              .Union(curlogic.RewardVideoLogic).ToList())
            {
                switch (n)
                {
                    case ADLogicInfo.ADType.Unity:
                        InitUnityAd();
                        break;

                    case ADLogicInfo.ADType.谷歌:
                        InitGoogleAd();

                        break;

                    case ADLogicInfo.ADType.穿山甲:
                        InitTTAd();
                        break;

                    default:
                        break;

                }

            }

            // Google interstitials and rewarded videos are requested up front so they can be
            // loading before the first Show call. This runs after the loop, so GgAdsMgr already
            // exists.
            if (curlogic.InterstitialLogic.Contains(ADLogicInfo.ADType.谷歌))
            {
                GgAdsMgr.RequestInterstitial();
            }
            if (curlogic.RewardVideoLogic.Contains(ADLogicInfo.ADType.谷歌))
            {
                GgAdsMgr.RequestRewardBasedVideo();
            }

            // Networks outside the three handled cases get no entry, so an ad kind can end with an
            // empty list, and its Show method then returns without showing.
            rewardReadyDic = new List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>>();
            foreach (var n in curlogic.RewardVideoLogic)
            {
                switch (n)
                {
                    case ADLogicInfo.ADType.Unity:
                        rewardReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => Advertisement.IsReady("rewardedVideo")));
                        break;
                    case ADLogicInfo.ADType.谷歌:
                        rewardReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => GoogleRewardVideoReady));
                        break;
                    case ADLogicInfo.ADType.穿山甲:
                        rewardReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => TTAdsMgr.IsRewardAdLoadReady()));
                        break;
                    default:
                        break;
                }
            }


            bannerReadyDic = new List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>>();
            foreach (var n in curlogic.BannerLogic)
            {
                switch (n)
                {
                    case ADLogicInfo.ADType.Unity:
                        bannerReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => Advertisement.IsReady("banner")));
                        break;
                    case ADLogicInfo.ADType.谷歌:
                        bannerReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => GoogleBannerReady));
                        break;
                    case ADLogicInfo.ADType.穿山甲:
                        bannerReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => TTAdsMgr.IsBannerLoadReady()));
                        break;
                    default:
                        break;
                }
            }

            interstitialReadyDic = new List<KeyValuePair<ADLogicInfo.ADType, Func<bool>>>();
            foreach (var n in curlogic.InterstitialLogic)
            {
                switch (n)
                {
                    case ADLogicInfo.ADType.Unity:
                        interstitialReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => Advertisement.IsReady("interstitial")));
                        break;
                    case ADLogicInfo.ADType.谷歌:
                        interstitialReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => GoogleInterstitialReady));
                        break;
                    case ADLogicInfo.ADType.穿山甲:
                        interstitialReadyDic.Add(new KeyValuePair<ADLogicInfo.ADType, Func<bool>>(n, () => TTAdsMgr.IsInterstitialLoadReady2()));
                        break;
                    default:
                        break;
                }
            }
            MonoBehaviour.print("广告初始化成功");


            // Set last, so waiting Show methods resume only after all three lists are built.
            isInit = true;

        }

    }

    private void InitGoogleAd()
    {
        MonoBehaviour.print("初始化谷歌广告");
        GgAdsMgr = new GoogleMobileAdsMgr(this);
        MonoBehaviour.print("谷歌广告初始化完成");
    }

    private void InitTTAd()
    {
        MonoBehaviour.print("初始化穿山甲广告");
        // Create is called on the TTAdsMgr type, and the result is stored in the field of the same
        // name.
        TTAdsMgr = TTAdsMgr.Create(this);
        MonoBehaviour.print("穿山甲广告初始化成功");
    }

    private void InitUnityAd()
    {
        MonoBehaviour.print("初始化Unity广告");
        // The second argument turns on Unity Ads test mode.
        Advertisement.Initialize(ADInfo.Unity_Ad_GameId, true);
        MonoBehaviour.print("Unity广告初始化成功");
    }



    /// <summary>
    /// Async void: callers cannot await this method, and the BannerLoading/BannerShowing flags are
    /// the only guard against repeats.
    /// </summary>
    public async void ShowBanner()
    {

        if (isDesAd == 1)
        {
            return;
        }


        // Polls every 500 ms with no timeout, so if Init never runs this loop never ends.
        while (!isInit)
        {
            await Task.Delay(500);
            MonoBehaviour.print("等待广告初始化");
        }
        if (bannerReadyDic.Count == 0)
        {
            return;
        }

        MonoBehaviour.print("开始显示banner广告");

        // A banner already loading or showing blocks a new one; HideBanner must clear
        // BannerShowing before ShowBanner can succeed again.
        if (BannerLoading)
        {
            MonoBehaviour.print("banner广告读取中，不能重复读取");
            return;
        }
        if (BannerShowing)
        {
            MonoBehaviour.print("banner广告显示中，不能重复显示");
            return;
        }
        BannerLoading = true;


        // On the first call, if Google is a banner network and nothing is ready yet, the Google
        // banner is only requested and is counted as showing right away. This path does not update
        // showingBannerAdType.
        if (bannerReadyDic.Any(n => n.Key == ADLogicInfo.ADType.谷歌) && !googleBannerRequested && !IsBannerReady)
        {
            GgAdsMgr.RequestBanner();
            googleBannerRequested = true;
            BannerShowing = true;
            BannerLoading = false;
            MonoBehaviour.print("显示谷歌banner");
            return;
        }
        while (!IsBannerReady)
        {
            await Task.Delay(500);
        }

        // Picks the first ready entry in priority order. For example, with banner logic [谷歌,
        // Unity] and only Unity ready, the Unity banner is shown.
        var curBannerAdDic = bannerReadyDic.First(n => n.Value());
        switch (curBannerAdDic.Key)
        {
            case ADLogicInfo.ADType.Unity:
                Advertisement.Banner.Show("banner");
                showingBannerAdType = ADLogicInfo.ADType.Unity;
                MonoBehaviour.print("显示Unitybanner");
                break;
            case ADLogicInfo.ADType.谷歌:
                GgAdsMgr.bannerView.Show();
                showingBannerAdType = ADLogicInfo.ADType.谷歌;
                MonoBehaviour.print("显示谷歌banner");
                break;
            case ADLogicInfo.ADType.穿山甲:
                TTAdsMgr.ShowBannerAd();
                showingBannerAdType = ADLogicInfo.ADType.穿山甲;
                MonoBehaviour.print("显示穿山甲banner");
                break;
            default:
                break;
        }


        BannerShowing = true;
        BannerLoading = false;



    }

    /// <summary>
    /// Does nothing unless BannerShowing is set, so calling it twice is harmless.
    /// </summary>
    public void HideBanner()
    {
        if (BannerShowing)
        {
            switch (showingBannerAdType)
            {
                case ADLogicInfo.ADType.Unity:
                    Advertisement.Banner.Hide(false);
                    MonoBehaviour.print("隐藏Unitybanner");
                    break;
                case ADLogicInfo.ADType.穿山甲:
                    TTAdsMgr.HideBannerAd();
                    MonoBehaviour.print("隐藏穿山甲banner");
                    break;
                case ADLogicInfo.ADType.谷歌:
                    GgAdsMgr.bannerView.Hide();
                    MonoBehaviour.print("隐藏谷歌banner");
                    break;
                default:
                    break;
            }
            BannerShowing = false;

        }


    }

    public void OnInterstitialClose()
    {

        MonoBehaviour.print("插页关闭");

    }


    /// <summary>
    /// Follows the same wait-then-pick-first-ready pattern as ShowBanner, but has no showing flag.
    /// Another interstitial can be requested as soon as this one has been shown.
    /// </summary>
    public async void ShowIntersect()
    {


        if (isDesAd == 1)
        {
            return;
        }




        while (!isInit)
        {
            await Task.Delay(500);
            MonoBehaviour.print("等待广告初始化");
        }

        if (interstitialReadyDic.Count == 0)
        {
            return;
        }

        MonoBehaviour.print("开始显示插页广告");

        if (InterstitialLoading)
        {
            MonoBehaviour.print("插页广告读取中，不能重复读取");
            return;
        }
        // From here on, calls that overlap this one return early until the flag is cleared after
        // the show.
        InterstitialLoading = true;

        while (!IsInterstitialReady)
        {
            await Task.Delay(500);
        }
        var curInterstitialDic = interstitialReadyDic.First(n => n.Value());
        switch (curInterstitialDic.Key)
        {
            case ADLogicInfo.ADType.Unity:
                Advertisement.Show("interstitial");
                MonoBehaviour.print("显示Unity插页");
                // The counter is incremented before it is read into the event name. For example, a
                // stored "chayeadc" of 2 becomes 3, and the event name embeds 3.
                PlayerPrefs.SetInt("chayeadc", PlayerPrefs.GetInt("chayeadc") + 1);
                TalkingDataGA.OnEvent("插页广告看过" + PlayerPrefs.GetInt("chayeadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("插页广告显示次数", new Dictionary<string, object>());
                break;
            case ADLogicInfo.ADType.谷歌:

                GgAdsMgr.ShowInterstitial();
                MonoBehaviour.print("显示谷歌插页");
                PlayerPrefs.SetInt("chayeadc", PlayerPrefs.GetInt("chayeadc") + 1);
                TalkingDataGA.OnEvent("插页广告看过" + PlayerPrefs.GetInt("chayeadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("插页广告显示次数", new Dictionary<string, object>());
                break;
            case ADLogicInfo.ADType.穿山甲:
                TTAdsMgr.ShowIntertertalAd2();
                MonoBehaviour.print("显示穿山甲插页");
                PlayerPrefs.SetInt("chayeadc", PlayerPrefs.GetInt("chayeadc") + 1);
                TalkingDataGA.OnEvent("插页广告看过" + PlayerPrefs.GetInt("chayeadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("插页广告显示次数", new Dictionary<string, object>());
                break;
            default:
                break;
        }




        // Cleared right after the show call returns, not when the ad closes.
        InterstitialLoading = false;

    }




    /// <summary>
    /// Only a Finished result pays the reward. Skipped or failed results leave onReward set until
    /// the next ShowRewardVideo replaces it.
    /// </summary>
    void HandleRewardVideoShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            MonoBehaviour.print("unity激励视频完成");
            onReward?.Invoke();
            onReward = null;
        }
        MonoBehaviour.print("unity激励视频关闭");
    }

    /// <summary>
    /// Public completion entry point; it invokes and then clears the callback, so a second report
    /// does nothing.
    /// </summary>
    public void OnRewardVideoFinish()
    {

        MonoBehaviour.print("激励视频完成");
        onReward?.Invoke();
        onReward = null;



    }
    /// <summary>
    /// Unlike banners and interstitials, this does not check isDesAd, so rewarded videos still play
    /// when "desAd" is 1.
    /// </summary>
    public async void ShowRewardVideo(Action OnReward)
    {




        while (!isInit)
        {
            await Task.Delay(500);
            MonoBehaviour.print("等待广告初始化");
        }

        if (rewardReadyDic.Count == 0)
        {
            return;
        }

        MonoBehaviour.print("开始显示激励视频");


        if (RewardVideoLoading)
        {
            MonoBehaviour.print("激励视频读取中，不能重复读取");
            return;
        }
        // Stored only after the overlap check, so a call that arrives while another is loading
        // does not replace the pending callback.
        onReward = OnReward;
        RewardVideoLoading = true;

        while (!IsRewardVideoReady)
        {
            await Task.Delay(500);
            MonoBehaviour.print("等待激励视频准备好");
        }

        // The Unity branch pays out through HandleRewardVideoShowResult. The other branches are
        // expected to reach OnRewardVideoFinish.
        var curRewardDic = rewardReadyDic.First(n => n.Value());
        switch (curRewardDic.Key)
        {
            case ADLogicInfo.ADType.Unity:
                Advertisement.Show("rewardedVideo", new ShowOptions() { resultCallback = HandleRewardVideoShowResult });
                MonoBehaviour.print("显示Unity激励视频");
                PlayerPrefs.SetInt("shipinadc", PlayerPrefs.GetInt("shipinadc") + 1);
                TalkingDataGA.OnEvent("激励视频广告看过" + PlayerPrefs.GetInt("shipinadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("激励视频广告显示次数", new Dictionary<string, object>());
                break;
            case ADLogicInfo.ADType.谷歌:
                GgAdsMgr.ShowRewardBasedVideo();
                MonoBehaviour.print("显示谷歌激励视频");
                PlayerPrefs.SetInt("shipinadc", PlayerPrefs.GetInt("shipinadc") + 1);
                TalkingDataGA.OnEvent("激励视频广告看过" + PlayerPrefs.GetInt("shipinadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("激励视频广告显示次数", new Dictionary<string, object>());
                break;
            case ADLogicInfo.ADType.穿山甲:
                TTAdsMgr.ShowRewardAd();
                MonoBehaviour.print("显示穿山甲激励视频");
                PlayerPrefs.SetInt("shipinadc", PlayerPrefs.GetInt("shipinadc") + 1);
                TalkingDataGA.OnEvent("激励视频广告看过" + PlayerPrefs.GetInt("shipinadc") + "的人", new Dictionary<string, object>());
                TalkingDataGA.OnEvent("激励视频广告显示次数", new Dictionary<string, object>());
                break;
            default:
                break;
        }








        // Cleared once the show call has been made, so a new request can start while the current
        // video is still playing.
        RewardVideoLoading = false;



    }




    string IP;

    /// <summary>
    /// Step one of the location lookup: gets the public IP as plain text, then chains straight into
    /// GetLocationCode.
    /// </summary>
    void GetIP()
    {



        var request = (HttpWebRequest)WebRequest.Create("http://icanhazip.com/");

        request.Method = "GET";

        // Caching is turned off so each lookup reaches the network.
        request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

        // The response is handled on the main thread because the handler touches Unity state and
        // calls Init. The whole chain fails if no response arrives within 10 seconds.
        _ch.ExecuteCommand(request.GetResponseAsObservable().ObserveOnMainThread().Do(a =>
        {
            var reader = new StreamReader(a.GetResponseStream());
            IP = reader.ReadToEnd();
            reader.Close();
            Debug.Log(IP);
            GetLocationCode();


        }).Timeout(TimeSpan.FromSeconds(10)).DoOnSubscribe(() =>
        {
            Debug.Log("GettingIP");


        }).DoOnError(e =>
        {
            // On failure, the player chooses between quitting and retrying. Retry suspends the
            // CommandHandler, queues a fresh GetIP, and then resumes it.
            MessageBroker.Default.Publish(new MessageManager.TwoChoiceMessage { Message = "网络连接失败……", ChoiceATitle = "退出", ChoiceAAction = () => Application.Quit(), ChoiceBTitle = "重试", ChoiceBAction = () => { _ch.Suspend(); GetIP(); _ch.Resume(); }, ExecuteType = CommandHandler.ExecuteType.AddToQueueAsFirst });


        }).AsUnitObservable(), CommandHandler.ExecuteType.AddToQueueAsFirst);




    }
    /// <summary>
    /// Step two: queries the location service for IP as XML, caches the result, and calls Init.
    /// </summary>
    void GetLocationCode()
    {
        var request = (HttpWebRequest)WebRequest.Create("http://ip-api.com/xml/" + IP);

        Debug.Log("http://ip-api.com/xml/" + IP);

        request.Method = "GET";
        request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

        _ch.ExecuteCommand(request.GetResponseAsObservable().ObserveOnMainThread().Do(a =>
        {
            var reader = new StreamReader(a.GetResponseStream());
            var result = reader.ReadToEnd();
            reader.Close();
            XmlDocument xml = new XmlDocument();
            // A null resolver stops the parser from loading external resources the XML refers to.
            xml.XmlResolver = null;
            xml.LoadXml(result);
            XmlNodeList nodes = xml.GetElementsByTagName("query");
            // Takes the text of the third child node of the first "query" element. If that element
            // or child is missing, this throws.
            locationCode = nodes.Item(0).ChildNodes[2].InnerText;
            Debug.Log(locationCode);
            // Persists the code so later launches can skip both network requests in GetLocation.
            _sh.SetSystemData<string>(_sh.SystemTitles.ADLocationCodeTitle, locationCode);
            Init();




        }).Timeout(TimeSpan.FromSeconds(20)).DoOnSubscribe(() =>
        {
            Debug.Log("GettingLocation");


        }).DoOnError(e =>
        {
            MessageBroker.Default.Publish(new MessageManager.TwoChoiceMessage { Message = "网络连接失败……", ChoiceATitle = "退出", ChoiceAAction = () => Application.Quit(), ChoiceBTitle = "重试", ChoiceBAction = () => { _ch.Suspend(); GetLocationCode(); _ch.Resume(); }, ExecuteType = CommandHandler.ExecuteType.AddToQueueAsFirst });


        }).AsUnitObservable(), CommandHandler.ExecuteType.AddToQueueAsFirst);
    }

    /// <summary>
    /// The Zenject entry point; it queues the location step instead of running Init directly.
    /// </summary>
    public void Initialize()
    {
        _ch.ExecuteCommand(Observable.FromCoroutine(GetLocation), CommandHandler.ExecuteType.AddToQueue);
    }

    /// <summary>
    /// Wrapped as a coroutine so the CommandHandler can queue it; it finishes at once, since any
    /// network work is queued separately by GetIP.
    /// </summary>
    IEnumerator GetLocation()
    {
        if (ADLogic.LocationBasedLogic.Count == 0)
        {
            Init();
        }
        else
        {
            // An empty string means nothing has been cached yet, which triggers the IP lookup.
            locationCode = _sh.GetSystemData<string>(_sh.SystemTitles.ADLocationCodeTitle, string.Empty);
            if (locationCode == string.Empty)
            {
                GetIP();
            }
            else
            {
                Init();

            }
        }

        yield break;
    }
}
