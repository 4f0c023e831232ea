/*
 * Starts the game through GameRun and checks the menu, level select, level loading, the sliding
 * between views, the win and death panels and the mirror colours, mostly on level 1. Win1 clears
 * level 1 by running the node 钥匙 and dragging bag slot i1 onto 门. Node drops a new NodeController
 * with one action into the running level and fires it at once. Assertions read object activity,
 * component fields, PlayerPrefs and the run's log, where counting equal lines shows how often
 * something happened.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuAndLevelTests
{
    const string G = "call GameSceneManager GameSceneManager.", L = GameRun.Level, Mc = L + "/MoveCon";

    /// <summary>
    /// The 0.5 wait lets the pickup finish before slot i1 is dragged, and the 1.2 wait lets the win
    /// play out.
    /// </summary>
    static GameRun Win1(GameRun run) => run.Lines("call " + L + "/Game/View1/钥匙 NodeController.CheckCompletion", "wait 0.5")
        .Drag(L + "/Bag/Items/i1(Clone)", L + "/Game/View1/门").Lines("wait 1.2");

    // A node with action T put in the running level, run as its NodeController would.
    static void Node<T>(GameRun run, Action<T> set = null) where T : NodeCompleteAction
    {
        // set runs before CheckCompletion so the action starts with its fields in place; the 0.2
        // wait gives it time to act.
        var node = run.Add<NodeController>(L);
        var action = node.gameObject.AddComponent<T>();
        set?.Invoke(action);
        node.CheckCompletion();
        run.Lines("wait 0.2");
    }

    /// <summary>
    /// Uses activeInHierarchy, so an object under a hidden parent counts as off.
    /// </summary>
    static bool On(GameRun run, string path) => run.Find(path).activeInHierarchy;
    /// <summary>
    /// The views sit 600 apart: view 0 at x 600, view 1 at 0 and view 2 at -600, and a level opens
    /// on view 1.
    /// </summary>
    static float X(GameRun run) => run.Find(L + "/Game").transform.localPosition.x;
    static int Count(GameRun run, string line) => run.Log.Count(l => l == line);

    [Fact]
    public void StartPlaysMusicAtSavedVolumesLoadsGameSceneAndShowsMenuBannerAndInterstitial()
    {
        var run = new GameRun().Lines("show SoundController");
        Assert.True(run.Logged("SQLiter - SystemDataSQLite table successfully created") && run.Logged("广告初始化成功"));
        Assert.True(run.Logged("显示Unitybanner") && run.Logged("显示Unity插页"));
        Assert.Null(run.Find("StartSceneManager"));
        Assert.True(On(run, "UICanvas/MenuPanel") && !On(run, "UICanvas/SelectPanel") && !On(run, "UICanvas/GamePanel"));
        Assert.Contains("sound=背景音乐 playing volume=1", run.Output.ToString());
        SoundController.instance.EffectSoundVolume = 0.5f;
        // SetVol on the Music toggle takes music from 1 to 0; Save stores both volumes, and a new
        // run on the same DataPath loads them back.
        run.Lines(G + "SetVol UICanvas/GamePanel/SetPanel/Music", "call SoundController SoundController.Save");
        var again = new GameRun(run.DataPath).Lines("show SoundController");
        Assert.Contains("sound=背景音乐 playing volume=0", again.Output.ToString());
        Assert.Equal(0.5f, SoundController.instance.EffectSoundVolume);
    }

    [Fact]
    public void MenuOpensSelectPanelAndBackMenuFromALevelClearsItsRoots()
    {
        var run = new GameRun().Lines(G + "BackMenu", G + "ShowSelectPanel");
        Assert.True(On(run, "UICanvas/SelectPanel") && !On(run, "UICanvas/MenuPanel"));
        run.Lines(G + "ShowMenu");
        Assert.True(On(run, "UICanvas/MenuPanel") && !On(run, "UICanvas/SelectPanel"));
        // feature stands for anything placed under FeatureRoot while a level runs; BackMenu must
        // empty both roots.
        run.Level1().Add<Image>("SceneCanvas/FeatureRoot", "feature");
        run.Lines(G + "BackMenu");
        Assert.Equal(0, run.Find("SceneCanvas/SceneRoot").transform.childCount + run.Find("SceneCanvas/FeatureRoot").transform.childCount);
        Assert.True(On(run, "UICanvas/MenuPanel") && !On(run, "UICanvas/GamePanel"));
        run.Lines(G + "ExitGame");
        // ExitGame reaches the stub Application.Quit, which only raises this flag.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LevelSelectGreysLockedLevelsAndMarksPassedOnesWhileCqOnLevelOnlyRaises()
    {
        var run = new GameRun().Lines(G + "ShowSelectPanel");
        var level2 = run.Get<Image>("UICanvas/SelectPanel/Levels/Level2");
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), level2.color);
        Assert.False(level2.raycastTarget || On(run, "UICanvas/SelectPanel/Levels/Level1/Passed"));
        Assert.True(run.Get<Image>("UICanvas/SelectPanel/Levels/Level1").raycastTarget);
        Win1(run.Level1()).Lines(G + "ShowSelectPanel");
        Assert.Equal(1, PlayerPrefs.GetInt("nowlockLevel"));
        Assert.True(run.Logged("[TalkingData] event 关卡1") && On(run, "UICanvas/SelectPanel/Levels/Level1/Passed"));
        Assert.True(level2.raycastTarget && level2.color.Equals(Color.white) && !On(run, "UICanvas/SelectPanel/Levels/Level2/Passed"));
        // With nowlockLevel already 2, winning level 1 again must neither lower it nor log the
        // event a second time.
        PlayerPrefs.SetInt("nowlockLevel", 2);
        Win1(run.Level1());
        Assert.Equal(2, PlayerPrefs.GetInt("nowlockLevel"));
        Assert.Equal(1, Count(run, "[TalkingData] event 关卡1"));
    }

    [Fact]
    public void LevelButtonLoadsLevelRestartNextAndEveryThirdLoadShowsAnInterstitial()
    {
        var run = new GameRun().Level1().Lines("call " + L + "/Game/View1/钥匙 NodeController.CheckCompletion", "wait 0.5");
        Assert.Equal("关卡1", run.Get<Text>("UICanvas/GamePanel/LevelText/Text").text);
        Assert.True(On(run, "UICanvas/GamePanel") && !On(run, L + "/Game/View1/钥匙"));
        // Launch logged one interstitial; the level 1 load and this restart add none, and NextBtn,
        // the third level load, brings the second.
        run.Lines(G + "ResBtn", "wait 0.5");
        Assert.True(On(run, L + "/Game/View1/钥匙"));
        Assert.Empty(BagCon.instance.items);
        Assert.Equal(1, Count(run, "显示Unity插页"));
        run.Lines(G + "NextBtn", "wait 0.5");
        Assert.Equal("关卡2", run.Get<Text>("UICanvas/GamePanel/LevelText/Text").text);
        Assert.NotNull(run.Find("SceneCanvas/SceneRoot/Level2(Clone)/Game/View2/河"));
        Assert.Null(run.Find(L));
        Assert.Equal(2, Count(run, "显示Unity插页"));
    }

    [Fact]
    public void MoveBtnSlidesBetweenTheThreeViewsUnlessMovingOrSwitchedOffAndAniMoveMapJumps()
    {
        var run = new GameRun().Level1().Lines("call " + Mc + " GameMoveCon.MoveBtn -1", "wait 0.2");
        // Checked mid-slide: after 0.2 s the move from 0 toward 600 is still under way, and the
        // next press, made while moving, is ignored.
        Assert.InRange(X(run), 1, 599);
        run.Lines("call " + Mc + " GameMoveCon.MoveBtn 1", "wait 0.3");
        Assert.Equal(600, X(run));
        run.Lines("call " + Mc + " GameMoveCon.MoveBtn -1", "wait 0.1");
        Assert.True(!On(run, Mc + "/Left") && On(run, Mc + "/Right"));
        // CqConOff blocks MoveBtn, so x stays 600, until CqConOn lets it slide to view 1 at 0.
        Node<CqConOff>(run);
        run.Lines("call " + Mc + " GameMoveCon.MoveBtn 1", "wait 0.5");
        Assert.Equal(600, X(run));
        Node<CqConOn>(run);
        run.Lines("call " + Mc + " GameMoveCon.MoveBtn 1", "wait 0.5");
        Assert.Equal(0, X(run));
        // CQAniMoveMap jumps to view 2 at x -600 within its 0.1 s, inside the node's 0.2 wait, and
        // flips the arrows.
        Node<CQAniMoveMap>(run, a => { a.moveTo = 2; a.time = 0.1f; });
        Assert.Equal(-600, X(run));
        Assert.True(On(run, Mc + "/Left") && !On(run, Mc + "/Right"));
    }

    [Fact]
    public void WinAndDeathWaitWhileBlockedThenShowTheirPanelHideBagAndUnlockTheEnding()
    {
        var run = new GameRun().Level1();
        // isOn true holds the win back; setting it false later lets the pending win run with no
        // new drag.
        Node<CQDuSeDieOrWin>(run, d => d.isOn = true);
        Win1(run);
        Assert.False(run.Logged("胜利") || On(run, "UICanvas/WinOrDie"));
        Node<CQDuSeDieOrWin>(run, d => d.isOn = false);
        Assert.True(run.Logged("胜利") && On(run, "UICanvas/WinOrDie/Win") && !On(run, L + "/Bag") && !On(run, Mc));
        Assert.Equal("结局1", run.Get<Image>("UICanvas/WinOrDie/Win/结局图").sprite.name);
        run.Lines(G + "NextBtn", "wait 0.5", "call SceneCanvas/SceneRoot/Level2(Clone)/Game/View2/跳河 NodeController.CheckCompletion", "wait 0.3");
        Assert.True(run.Logged("失败") && On(run, "UICanvas/WinOrDie/Die") && !On(run, "UICanvas/WinOrDie/Win"));
        Assert.False(On(run, "SceneCanvas/SceneRoot/Level2(Clone)/Bag") || On(run, "SceneCanvas/SceneRoot/Level2(Clone)/MoveCon"));
        Assert.Equal("结局2", run.Get<Image>("UICanvas/WinOrDie/Die/结局图").sprite.name);
        run.Lines(G + "BackMenu");
        // Endings are offset by one in the gallery: 结局2 sits in Root/1, ending 1 from level 1
        // shows New in Root/0, and Root/2's picture stays hidden while locked.
        Assert.Equal("结局2", run.Get<Image>("UICanvas/MenuPanel/EndPanel/Root/1/Picture").sprite.name);
        Assert.True(On(run, "UICanvas/MenuPanel/EndPanel/Root/0/New") && !On(run, "UICanvas/MenuPanel/EndPanel/Root/2/Picture"));
    }

    [Fact]
    public void MirrorGivesNextLevelRandomColoursOtherwiseAColourPair()
    {
        // LayjColor toggles the mirror: while on, its lyj Animator runs and the level takes
        // colours outside color1 and color2.
        var run = new GameRun().Lines(G + "LayjColor").Level1();
        var gsm = GameSceneManager.instance;
        Color floor() => run.Get<Image>(L + "/Game/地面").color;
        Color wall() => run.Get<Image>(L + "/Game/墙").color;
        Assert.True(run.Get<Animator>("UICanvas/MenuPanel/bg/lyj").enabled);
        Assert.True(Array.IndexOf(gsm.color1, floor()) < 0 && Array.IndexOf(gsm.color2, wall()) < 0);
        // Toggled off, a restart picks one index for both arrays, so floor and wall come out as a
        // pair.
        run.Lines(G + "LayjColor", G + "ResBtn", "wait 0.3");
        Assert.False(run.Get<Animator>("UICanvas/MenuPanel/bg/lyj").enabled);
        int pair = Array.IndexOf(gsm.color1, floor());
        Assert.True(pair >= 0 && gsm.color2[pair].Equals(wall()));
    }
}
