/*
 * Tests game services outside the node framework, with a fresh GameRun per test and a new GameRun
 * over the same DataPath to act as a restart. Direct calls into the game go through Host.Invoke;
 * clicks and waits go through script lines, and the run's Log holds the traces of ads, purchases
 * and network steps that the assertions count. WebServices is stopped, started or made partly
 * unreachable to steer the location and time lookups into their failure and retry dialogs.
 * CommandHandler is driven directly with Subjects, whose subscription marks when a command starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ET = CommandHandler.ExecuteType;
using AT = ADLogicInfo.ADType;
using Host = UnityEngine.Host;

// Tips, sound, ads, the purchase, messages, small views, language and time; the rules of CommandHandler, SQLHandler and ADManager.
public class ServiceTests
{
    /// <summary>
    /// Calls into the game made by the tests go through Host.Invoke instead of being called from
    /// the test directly.
    /// </summary>
    static void On(Action a) => Host.Invoke(a);
    /// <summary>
    /// Counts only exact matches of the whole log line.
    /// </summary>
    static int Count(GameRun run, string line) => run.Log.Count(line.Equals);
    static bool Active(GameRun run, string path) => run.Find(path).activeSelf;
    /// <summary>
    /// Joins the message and both choice labels with "|" while the panel is active, e.g. "继续？|否|是",
    /// and returns "" when it is hidden.
    /// </summary>
    static string TwoChoice(GameRun run) => Active(run, "TwoChoiceMessage/Panel")
        ? string.Join("|", new[] { "Message", "ChoiceA/Text", "ChoiceB/Text" }.Select(p => run.Get<Text>("TwoChoiceMessage/Panel/" + p).text)) : "";
    static bool NoError(GameRun run) => !run.Log.Any(l => l.StartsWith("Error"));
    static string Node(string path) => "call " + path + " NodeController.CheckCompletion";
    /// <summary>
    /// Expected log lines from the ad services; Failed is the dialog text TwoChoice returns for a
    /// network failure, and Gsm prefixes calls to GameSceneManager methods.
    /// </summary>
    const string Banner = "[Unity Ads] Banner.Show banner", Inter = "[Unity Ads] Show interstitial", Hide = "[Unity Ads] Banner.Hide destroy=False",
        Choice = "call TwoChoiceMessage TwoChoiceMessagePanel.Choice", Failed = "网络连接失败……|退出|重试", Gsm = "call GameSceneManager GameSceneManager.";

    [Fact]
    public void TipsUnlockInOrderThroughRewardVideosAlsoFromTheDeathPanel()
    {
        var run = new GameRun().Level1();
        const string tips = "UICanvas/GamePanel/TipPanel/Tips/", look = "call UICanvas/GamePanel/TipPanel CQTipPanelManager.LookAdClick";
        On(() => run.Find("UICanvas/GamePanel/TipPanel").SetActive(true));   // TipBtn opens the panel
        Assert.Equal("提示\n把钥匙拖到门上", run.Get<Text>(tips + "Tip1/Text").text);
        // Tip1 cannot be clicked until Tip0 is unlocked.
        Assert.False(run.Get<Image>(tips + "Tip1/Lock").raycastTarget);   // greyed until Tip0 is unlocked
        // Each reward video watched through LookAdClick unlocks the next locked tip.
        run.Lines(look, "wait 0.2");
        Assert.False(Active(run, tips + "Tip0/Lock"));
        Assert.True(run.Get<Image>(tips + "Tip1/Lock").raycastTarget);
        run.Lines(look, "wait 0.2", look, "wait 0.2");   // the third finds nothing locked
        Assert.False(Active(run, tips + "Tip1/Lock"));

        const string D = "UICanvas/WinOrDie/Die", die = "call " + D + " CQWinOrDiePanel.DieLookAd";
        // Goes on to level 2, runs its death node and watches two ads from the death panel.
        run.Lines(Gsm + "NextBtn", "wait 0.6",
            Node("SceneCanvas/SceneRoot/Level2(Clone)/Game/View2/跳河"), "wait 1.2", die, "wait 0.2", die, "wait 0.2");
        Assert.True(Active(run, D + "/Tip") && NoError(run));
        Assert.Equal("提示\n在背包里把它们合成鱼竿", run.Get<Text>(D + "/Tip/Bg/Content/Text").text);
        // The death panel's unlocks are stored per level and tip index; the two videos set tips 0
        // and 1, and tip 2 stays 0.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { 0, 1, 2 }.Select(i => PlayerPrefs.GetInt("tipslevel2_" + i)));
    }

    [Fact]
    public void SoundPlaysEffectsAndMusicAndKeepsTheSavedVolumesAcrossARestart()
    {
        var run = new GameRun();
        var sound = run.Get<SoundController>("SoundController");
        var clip = AudioClip.Create("咔", 44100, 1, 44100, false);
        // Plays the created clip and, by index, the preset effect whose clip the next assertion
        // sees as 失败.
        On(() => { sound.PlaySoundEffect(clip); sound.PlaySoundEffect(6); });
        var go = run.Find("SoundController");
        // The first AudioSource is the music source; effects play on the ones after it.
        string Playing() => string.Join(" ", go.GetComponents<AudioSource>().Skip(1).Where(a => a.isPlaying).Select(a => a.clip.name));
        Assert.Equal("咔 失败", Playing());
        // Stopping one effect leaves the other playing.
        On(() => sound.StopPlayingSoundEffect(clip));
        run.Lines("wait 0.1");
        Assert.Equal("失败", Playing());
        On(() => sound.PlayBackgroundMusic(clip, 0.1f));
        run.Lines("wait 0.3");
        var music = go.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip == clip);
        var node = run.Level1().Add<NodeController>(GameRun.Level);   // 沙雕系/播放声音
        // Effect slot 7 holds the clip named 胜利, which the node plays when run.
        On(() => node.gameObject.AddComponent<CQPlayAudioClip>().ac = sound.acs[7]);
        run.Lines(Node(GameRun.Level + "/node"), "wait 0.1");
        Assert.Contains("胜利", Playing());

        // SetVol toggles music between 0 and 1 and shows the On mark only when it is 1.
        const string vol = Gsm + "SetVol UICanvas/GamePanel/SetPanel/Music", on = "UICanvas/GamePanel/SetPanel/Music/On";
        run.Lines(vol);
        Assert.True(music.volume == 0 && !Active(run, on));
        On(() => sound.EffectSoundVolume = 0.5f);
        // Save stores music at 0 and effects at 0.5, and the toggle that follows sets music back
        // to 1.
        run.Lines("call SoundController SoundController.Save", vol);
        Assert.True(music.volume == 1 && Active(run, on));
        // Undo returns to the saved state, so music is 0 again.
        run.Lines("call SoundController SoundController.Undo");
        Assert.Equal(0, music.volume);
        // A restart reads back the saved volumes, not the unsaved toggle.
        sound = new GameRun(run.DataPath).Get<SoundController>("SoundController");
        Assert.True(sound.BackgroundMusicVolume == 0 && sound.EffectSoundVolume == 0.5f);
    }

    [Fact]
    public void AdsShowThroughTheAdLogicAndCQShowChaYeShowsAnInterstitial()
    {
        var run = new GameRun().Level1();
        // Starting level 1 shows a banner and an interstitial.
        Assert.True(run.Logged(Banner) && run.Logged(Inter));
        var adm = run.Container.Resolve<ADManager>();
        bool rewarded = false;
        // The reward callback runs once the video has been shown.
        On(() => adm.ShowRewardVideo(() => rewarded = true));
        run.Lines("wait 0.1");
        Assert.True(rewarded && run.Logged("[Unity Ads] Show rewardedVideo"));
        On(adm.HideBanner);
        Assert.True(run.Logged(Hide));
        var node = run.Add<NodeController>(GameRun.Level);   // 显示插页广告
        On(() => run.Container.Inject(node.gameObject.AddComponent<CQShowChaYe>()));
        run.Lines(Node(GameRun.Level + "/node"), "wait 0.1");
        // The node's interstitial is the second one logged, after the one from level start.
        Assert.Equal(2, Count(run, Inter));
    }

    [Fact]
    public void RemoveAdsStaysUnpaidUntilAPurchaseGoesThroughThenAdsStop()
    {
        foreach (var f in new[] { "m_StoreController", "m_StoreExtensionProvider" })   // static: one store per process
            typeof(InAppPurchseController).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var run = new GameRun();
        var results = new List<bool>();
        // Collects every PurchaseResult published, in order.
        MessageBroker.Default.Receive<InAppPurchseController.PurchaseResult>().Subscribe(r => results.Add(r.result));
        var adm = run.Container.Resolve<ADManager>();
        const string desAd = Gsm + "DesAd", buy = "UICanvas/MenuPanel/BuyAdBtn";
        // Two purchase attempts and one restore all fail, giving three false results but only two
        // OnPurchaseFailed lines.
        run.Lines(desAd, "wait 0.1", desAd, "wait 0.1", Gsm + "RestorBuyBtn");
        Assert.Equal(2, run.Log.Count(l => l.StartsWith("OnPurchaseFailed")));
        Assert.Equal(new[] { false, false, false }, results);
        // Ads stay on and the buy button stays visible.
        Assert.True(adm.isDesAd == 0 && Active(run, buy) && NoError(run));

        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTest();
        run.Lines(desAd, "wait 0.1");
        // The purchase is stored in PlayerPrefs, and the last result is true.
        Assert.True(adm.isDesAd == 1 && PlayerPrefs.GetInt("desAd") == 1 && results.Last());
        Assert.True(run.Logged(Hide) && !Active(run, buy));
        var again = new GameRun(run.DataPath);
        // After a restart with the purchase stored, neither the banner nor the interstitial is
        // shown.
        Assert.False(again.Logged(Banner) || again.Logged(Inter));
    }

    [Fact]
    public void TwoChoiceAndImageMessagesShowInTheirPanelsAndRunTheChosenAction()
    {
        var run = new GameRun();   // in the game scene: the panels are scene 0 roots, kept
        var chosen = new List<string>();
        var sprite = new Sprite();
        On(() => MessageBroker.Default.Publish(new MessageManager.TwoChoiceMessage { Message = "继续？", ChoiceATitle = "否",
            ChoiceAAction = () => chosen.Add("A"), ChoiceBTitle = "是", ChoiceBAction = () => chosen.Add("B") }));
        run.Lines("wait 0.1");
        Assert.Equal("继续？|否|是", TwoChoice(run));
        // Choice B closes the panel and runs ChoiceBAction.
        run.Lines(Choice + "B", "wait 0.1");
        Assert.Equal("", TwoChoice(run));
        On(() => MessageBroker.Default.Publish(new MessageManager.ImageMessage { Message = "得到鱼竿", sprite = sprite, ClickAction = () => chosen.Add("图") }));
        run.Lines("wait 0.1");
        Assert.True(run.Get<Image>("ImageMessage/Panel/Image").sprite == sprite && run.Get<Text>("ImageMessage/Panel/Message").text == "得到鱼竿");
        // Clicking closes the image panel and runs its ClickAction.
        run.Lines("call ImageMessage ImageMessagePanel.Click", "wait 0.1");
        Assert.False(Active(run, "ImageMessage/Panel"));
        Assert.Equal(new[] { "B", "图" }, chosen);
    }

    static ADManager LocationAds(GameRun run)   // Pangle ads for the location CN, Unity ads otherwise
    {
        // One ad type for banner, interstitial and reward video alike.
        ADLogicInfo.ADLogic Logic(AT t) => new() { BannerLogic = new() { t }, InterstitialLogic = new() { t }, RewardVideoLogic = new() { t } };
        var logic = ScriptableObject.CreateInstance<ADLogicInfo>();
        logic.LocationBasedLogic = new() { new() { LocationCode = "CN", Logic = Logic(AT.穿山甲) } };
        logic.DefaultLogic = Logic(AT.Unity);
        // An empty ADInfo is enough here; the logic asset decides the ad types.
        var adm = new ADManager(ScriptableObject.CreateInstance<ADInfo>(), logic);
        run.Container.Inject(adm);
        On(adm.Initialize);
        return adm;
    }

    [Fact]
    public void AdLogicOfTheSavedLocationIsTakenElseNetworkFailureOffersRetry()
    {
        var run = new GameRun();
        // The lookup service maps this address to country code CN.
        WebServices.Countries["127.0.0.1"] = ("China", "CN");
        WebServices.Stop();   // the proxy points at it, and nothing answers
        var adm = LocationAds(run);
        run.Lines("wait 1");
        // With the services down, the location lookup fails and offers exit or retry.
        Assert.Equal(Failed, TwoChoice(run));
        WebServices.Start();
        // The retry reaches the service, gets CN and saves it in system data.
        run.Lines(Choice + "B", "wait 1");   // 重试
        // Stopped again, so the second manager could only succeed from the saved code.
        WebServices.Stop();
        On(adm.ShowBanner);
        var sh = run.Container.Resolve<SQLHandler>();
        Assert.Equal("CN", sh.GetSystemData(sh.SystemTitles.ADLocationCodeTitle, ""));
        Assert.True(run.Logged("[Pangle] banner shown"));
        LocationAds(run);   // the saved code is taken without asking
        run.Lines("wait 0.2");
        // GettingIP comes only from the failed attempt and the retry, while each manager logs the
        // region once, the second one without a lookup.
        Assert.True(Count(run, "GettingIP") == 2 && Count(run, "判断地区：CN") == 2);
    }

    [Fact]
    public void SmallViewsRespondToSwipesClicksDropsAndThePlatform()
    {
        var run = new GameRun().Level1();
        var pages = run.Add<PageHuaDong>("UICanvas", "Pages");
        var dots = new GameObject("Dots").transform;
        On(() =>
        {
            for (int i = 0; i < 5; i++)   // four pages; dots 0..3 and the current-page mark
            {
                new GameObject("P" + i).AddComponent<CanvasGroup>().transform.SetParent(pages.transform);
                new GameObject("D" + i).transform.SetParent(dots);
                dots.GetChild(i).position = new Vector3(i * 10, 0, 0);
            }
            (pages.l, pages.xddRoot) = (100, dots);
        });
        // Presses at one x, moves to another at the same height and releases, then waits for the
        // page animation.
        void Swipe(int from, int to, string wait = "0.4") => run.Lines($"mouse {from} 500", "down UICanvas/Pages", $"mouse {to} 500", "up UICanvas/Pages", "wait " + wait);
        Swipe(600, 550);   // too short
        Assert.Equal(0, pages.nowPage);
        // A 300 px left swipe goes to page 1, and the mark moves to dot 1 at x = 10.
        Swipe(600, 300);
        Assert.True(pages.nowPage == 1 && dots.GetChild(4).position.Equals(new Vector3(10, 0, 0)));
        // The first page has slid to x = -640.
        Assert.Equal(-640, pages.transform.GetChild(0).localPosition.x);
        Swipe(300, 600);
        Swipe(300, 600, "0.05");   // on the first page: shakes
        // Checked 0.05 s into the shake: the mark is still moving and has not settled on dot 0.
        Assert.True(pages.nowPage == 0 && !dots.GetChild(4).position.Equals(Vector3.zero));

        var game = run.Add<YwqzGame>(GameRun.Level, "Ywqz");
        GameObject Part(bool on = false) { var g = new GameObject("g"); g.SetActive(on); return g; }
        On(() => (game.sl, game.target, game.g1, game.g2, game.g3, game.g4, game.g5, game.nextgo) =
            (Part().AddComponent<Slider>(), Part(), Part(true), Part(), Part(), Part(), Part(), Part()));
        const string click = "call " + GameRun.Level + "/Ywqz YwqzGame.ClickBtn";
        run.Lines("wait 0.1", click, click);   // the second click comes while the bar still rises: ignored
        // One click raises the bar to about 0.2 and shows g2.
        Assert.True(game.sl.value is > 0.19f and <= 0.2f && game.g2.activeSelf);
        run.Lines("wait 0.6");
        // After 0.6 s the bar is falling and g1 shows again.
        Assert.True(game.g1.activeSelf && game.sl.value < 0.19f);
        // Set directly, so the next click fills the bar.
        game.jdv = 0.95f;
        run.Lines(click, "wait 0.5");   // full without the target: falls back
        // Filling the bar without the target active shows g3 and drops back, and the game is not
        // over.
        Assert.True(game.g3.activeSelf && game.sl.value < 0.99f && !game.isOver);
        On(() => game.target.SetActive(true));
        run.Lines("wait 0.1");
        game.jdv = 0.9f;
        run.Lines(click);
        // With the target active, a full bar ends the game, shows g5 and nextgo and holds the
        // value at 1.
        Assert.True(game.isOver && game.g5.activeSelf && game.nextgo.activeSelf && game.sl.value == 1);

        var (done, drag) = (run.Add<NodeController>(GameRun.Level), run.Add<CQtuozhuangToPoint>(GameRun.Level, "drag"));
        // The drop counts within 20 of the point (300, 400).
        On(() => (drag.ActionAfterFinish, drag.toPoint, drag.wucha) = (done, new Vector2(300, 400), 20));
        void Drop(string at) => run.Lines("down " + GameRun.Level + "/drag", "mouse " + at, "up " + GameRun.Level + "/drag");
        run.Lines("wait 0.1");
        Drop("500 900");   // too far: springs back
        Assert.True(!done.IsComplete && drag.transform.localPosition.Equals(Vector3.zero));
        // (310, 405) is within the tolerance, so done completes; the drag object returns to its
        // start either way.
        Drop("310 405");
        Assert.True(done.IsComplete && drag.transform.localPosition.Equals(Vector3.zero));

        run.Add<GameMouseClick>("UICanvas", "Clicks").clickgo = new GameObject("点击");
        run.Lines("mouse 120 340", "down UICanvas/Clicks", "up UICanvas/Clicks");
        // The clone is spawned at the pointer position.
        Assert.Equal(new Vector3(120, 340, 0), run.Find("UICanvas/Clicks/点击(Clone)").transform.position);

        var (ios, text) = (run.Add<CheckIsIos>("UICanvas"), run.Add<Text>("UICanvas", "Text"));
        On(() => text.gameObject.AddComponent<TextSet>());
        run.Lines("wait 0.1");
        // Off iOS the check object hides itself, and TextSet switches the text to the built-in
        // Arial at size 50.
        Assert.True(!ios.gameObject.activeSelf && text.font == Resources.GetBuiltinResource<Font>("Arial.ttf") && text.fontSize == 50);
    }

    [Fact]
    public void LanguageSetsTheMultiMatMaterialsAndTimeHandlerFallsBackThenOffersRetry()
    {
        var run = new GameRun();
        var mats = new[] { new Material("A"), new Material("B") };
        // Registered under the folder the language manager loads its materials from.
        Array.ForEach(mats, m => Host.RegisterResource("Materials/MultiMat/" + m.name, m));
        new GameLanguageManager().SetCurrentLanguage(GameLanguageManager.SupportedLanguage.Japanese);
        // Japanese sets _CL to 2 on each material.
        Assert.All(mats, m => Assert.Equal(2, m.GetInt("_CL")));

        var time = new TimeHandler();
        run.Container.Inject(time);
        // True if any line logged after index from parses as a time within 5 s of now.
        bool Now(int from) => run.Log.Skip(from).Any(l => DateTime.TryParse(l, out var t) && Math.Abs((DateTime.Now - t).TotalSeconds) < 5);   // the present time logged
        WebServices.Stop();
        // With both services down, the backup is tried too and the failure dialog appears.
        On(time.Initialize);   // neither service answers
        run.Lines("wait 1");
        Assert.True(run.Logged("GettingTime") && run.Logged("Use Backup Method To Get Time"));
        Assert.Equal(Failed, TwoChoice(run));
        WebServices.Start();
        // Only the primary host is unreachable, so the retry has to use the backup.
        WebServices.Unreachable.Add("www.microsoft.com");
        int from = run.Log.Count;
        run.Lines(Choice + "B", "wait 2");   // 重试: the fallback answers
        Assert.True(Count(run, "Use Backup Method To Get Time") == 2 && Now(from));
        WebServices.Unreachable.Clear();
        from = run.Log.Count;
        On(time.Initialize);
        // With everything reachable, the time comes from the primary source and the backup count
        // stays at two.
        run.Lines("wait 2");   // the Date header answers
        WebServices.Stop();
        Assert.True(Count(run, "Use Backup Method To Get Time") == 2 && Now(from));
        On(time.Initialize);
        // Choice A on the failure dialog asks the host to quit.
        run.Lines("wait 1", Choice + "A", "wait 0.1");   // 退出
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void CommandHandlerRunsCommandsByTheirExecuteType()
    {
        var ch = new CommandHandler();
        var started = new List<string>();
        var done = new Dictionary<string, Subject<Unit>>();
        // Each command is a Subject that records its name when subscribed, which is when the
        // handler starts it; completing or failing the Subject ends the command.
        void Run(string name, ET type = ET.AddToQueue) => ch.ExecuteCommand((done[name] = new()).DoOnSubscribe(() => started.Add(name)), type);
        string Started() => string.Join(" ", started);
        // a starts, b queues, c goes to the queue's front, x is dropped because a is running, and
        // f runs at once outside the queue.
        Run("a"); Run("b"); Run("c", ET.AddToQueueAsFirst); Run("x", ET.DontExecuteWhenActionExist); Run("f", ET.FreeAction);
        ch.Suspend(); ch.Resume();   // the running front is not started again
        Assert.Equal("a f", Started());
        done["a"].OnCompleted();
        // Finishing a started c; d cancels c and starts at once.
        Run("d", ET.CancelCurrentAndAddToQueueAsFirst);
        done["c"].OnCompleted();   // cancelled: no longer in the queue
        Assert.Equal("a f c d", Started());
        // The handler's error may propagate, so it is caught here.
        try { done["d"].OnError(new Exception("失败")); } catch (Exception) { }   // a failed command leaves the queue too
        Assert.Equal("a f c d b", Started());
        done["b"].OnCompleted();
        // With nothing running or queued, the command that checks for existing ones runs; the
        // earlier x never did.
        Run("y", ET.DontExecuteWhenActionExist);   // the queue is empty now
        Assert.Equal("a f c d b y", Started());
    }

    [Fact]
    public void SqlHandlerDataIsReadBackAfterARestartAndDeletedBySlotOrAll()
    {
        var run = new GameRun();
        SQLHandler Sh(GameRun r) => r.Container.Resolve<SQLHandler>();
        var sh = Sh(run);
        // One system value and temp values in slots 0 and 1.
        On(() => { sh.SetSystemData("关卡", 7); sh.SetTempData("门", true, 0); sh.SetTempData("河", "钓鱼", 1); });
        sh = Sh(run = new GameRun(run.DataPath));
        Assert.True(sh.GetSystemData("关卡", 0) == 7 && sh.GetTempData("门", false, 0) && sh.GetTempData("河", "", 1) == "钓鱼");
        // The slots holding temp data are listed in system data.
        Assert.Equal(new List<int> { 0, 1 }, sh.GetSystemData(sh.SystemTitles.ExistTempDataSlotsTitle, new List<int>()));
        var cols = new[] { "ID", "VALUE" }.Select(c => new SQLExecuteHandler.ColData { ColName = c }).ToList();
        var ids = run.Container.Resolve<SQLExecuteHandler>().GetAllData("SystemData", cols).ToList().Select(r => r[0].Value).ToList();
        Assert.True(ids.Count > 1 && ids.Distinct().Count() == ids.Count);   // every collected row keeps its own values
        On(() => sh.DeleteTempData(0));
        sh = Sh(run = new GameRun(run.DataPath));
        // Deleting slot 0 leaves slot 1 untouched.
        Assert.True(!sh.GetTempData("门", false, 0) && sh.GetTempData("河", "", 1) == "钓鱼");
        On(sh.DeleteAllData);
        sh = Sh(new GameRun(run.DataPath));
        // After DeleteAllData, every read returns the default given.
        Assert.True(sh.GetSystemData("关卡", 0) == 0 && sh.GetTempData("河", "", 1) == "");
    }
}
