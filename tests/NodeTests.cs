/*
 * Tests the node framework against a GameRun loaded at level 1. Each test builds GameObjects under
 * the level with the helpers and attaches action and check components, which get their
 * dependencies injected from the run's container. It then drives them with script lines that call
 * NodeController.CheckCompletion by path and wait. Mark nodes append their name to the shared
 * marks list, so most assertions compare marks with the order in which nodes should have run.
 * Restart tests replace run with a new GameRun over the same DataPath, and the saved state must
 * carry over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The node framework and the puzzle actions: nodes put on the level as a level holds them, run by their call.
public class NodeTests
{
    /// <summary>
    /// xUnit builds a new NodeTests for each test, so every test starts from its own run at level
    /// 1; the restart test reassigns this field.
    /// </summary>
    GameRun run = new GameRun().Level1();
    /// <summary>
    /// Filled only by the listeners that Mark wires up, in the order their UnityEvents fire.
    /// </summary>
    readonly List<string> marks = new List<string>();
    /// <summary>
    /// Gives the tests a concrete TMP_Text subclass to add as a component, so ClearTextAction's
    /// tmpText list has something to clear.
    /// </summary>
    class Tmp : TMPro.TMP_Text { }

    /// <summary>
    /// The parent is a slash path that run.Add resolves; it defaults to the level root.
    /// </summary>
    GameObject Go(string name, string parent = GameRun.Level) => run.Add<Transform>(parent, name).gameObject;
    GameObject Node(string name, string parent = GameRun.Level) => run.Add<NodeController>(parent, name).gameObject;
    /// <summary>
    /// Inject runs after AddComponent so that the new component gets its dependencies from the
    /// run's container like the rest of the object.
    /// </summary>
    T On<T>(GameObject go) where T : Component { var c = go.AddComponent<T>(); run.Container.Inject(go); return c; }
    static NodeController Nc(GameObject go) => go.GetComponent<NodeController>();
    /// <summary>
    /// Recurses up to the root, so a child "b" of "a" under root "r" gives "r/a/b"; the call script
    /// line addresses objects this way.
    /// </summary>
    static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;
    /// <summary>
    /// The wait (0.1 s by default) gives timed actions and fades game time to advance before the
    /// caller asserts.
    /// </summary>
    void Run(GameObject node, string wait = "0.1") => run.Lines("call " + PathOf(node.transform) + " NodeController.CheckCompletion", "wait " + wait);

    // A node whose UnityEventAction records NAME (and what WHAT says then).
    GameObject Mark(string name, System.Func<object> what = null, string parent = GameRun.Level)
    {
        var e = On<UnityEventAction>(Node(name, parent));
        // A fresh UnityEvent is created first, so the one listener below is the only thing the
        // action invokes.
        e.events = new UnityEvent();
        // With what null, the appended text is empty and the mark is the bare name; with a getter,
        // its value at call time is appended, e.g. "黑" plus an alpha of 1 gives "黑1".
        e.events.AddListener(() => marks.Add(name + what?.Invoke()));
        return e.gameObject;
    }

    [Fact]
    public void ChecksGateTheActions()
    {
        var door = Go("门锁");
        var node = Mark("开");
        // The check passes only while door is active, and it names no objects that must be
        // inactive.
        var check = On<ActivationCheck>(node);
        check.ActiveGo = new List<GameObject> { door };
        check.InactiveGo = new List<GameObject>();
        var other = Mark("另一个");
        // other may run only while node is not complete; the final marks show that other stays
        // silent after node has finished.
        On<ExcludeConditionCheck>(other).Controllers = new List<NodeController> { Nc(node) };
        door.SetActive(false);
        // With door inactive, the check blocks the node, so its action never fires and the node
        // stays incomplete.
        Run(node);
        Assert.Empty(marks);
        Assert.False(Nc(node).IsComplete);
        door.SetActive(true);
        Run(node);
        // By now node is complete, so other's exclude check stops it and its name never reaches
        // marks.
        Run(other);
        Assert.Equal(new[] { "开" }, marks);
        Assert.True(Nc(node).IsComplete);
    }

    [Fact]
    public void ActionsRunInOrderEachToItsEndAndTheNextNodeWaits()
    {
        GameObject a = Go("a"), b = Go("b"), box = Go("箱子");
        b.SetActive(false);
        var tween = On<DOTweenAnimation>(box);
        // The tween waits 0.2 s and then moves for 0.4 s, so it ends 0.6 s after it starts.
        tween.delay = 0.2f;
        tween.duration = 0.4f;
        tween.endValueV3 = new Vector3(100, 0, 0);
        var node = Node("机关");
        var hide = On<TempDisableAction>(node);
        hide.gos = new[] { a };
        // Traced through the waits below, a is back within 0.55 s, so this delay of 300 amounts to
        // 0.3 s.
        hide.InactiveDelay = 300;
        On<PlayDoTweenAnimationAction>(node).Go = box;
        var show = On<TempActiveAction>(node);
        show.gos = new[] { b };
        show.InactiveDelay = 400;
        // b is shown 0.2 s after this action starts and hidden again after 400, which the later
        // waits trace as 0.4 s.
        show.StartDelay = 0.2f;
        Run(node);
        Assert.False(a.activeSelf);
        // Timeline if the actions run one after another: hide from 0 to 0.3 s, tween from 0.3 to
        // 0.9 s, b shown from 1.1 to 1.5 s. At 0.55 s, a is back, the tween is 0.05 s into its
        // move (x about 12.5) and b is still hidden.
        Run(Mark("下一个"), "0.45");
        Assert.True(a.activeSelf);
        Assert.InRange(box.transform.localPosition.x, 1, 99);
        Assert.False(b.activeSelf);
        // At about 1.2 s the tween has reached 100 and b is showing, yet the next node is still
        // waiting.
        run.Lines("wait 0.65");
        Assert.Equal(100, box.transform.localPosition.x, 3);
        Assert.True(b.activeSelf);
        Assert.Empty(marks);
        // At about 1.7 s, b has been hidden and the waiting node has finally run.
        run.Lines("wait 0.5");
        Assert.False(b.activeSelf);
        Assert.Equal(new[] { "下一个" }, marks);
    }

    [Fact]
    public void IfElseAndOnOffTakeTheirBranch()
    {
        var lamp = Go("灯");
        var judge = On<CQIFELSE>(Node("判断"));
        judge.target = lamp;
        // ifFinish runs while the target is active, and elseFinish runs when it is not.
        judge.ifFinish = Nc(Mark("亮"));
        judge.elseFinish = Nc(Mark("灭"));
        Run(judge.gameObject);
        lamp.SetActive(false);
        Run(judge.gameObject);
        var sw = On<CQONOFF>(Node("开关"));
        // Each run toggles the switch, starting on the on branch, so three runs give on, off, on.
        sw.onAfterFinish = Nc(Mark("开"));
        sw.offAfterFinish = Nc(Mark("关"));
        for (int i = 0; i < 3; i++) Run(sw.gameObject);
        Assert.Equal(new[] { "亮", "灭", "开", "关", "开" }, marks);
    }

    [Fact]
    public void ClickOrderChecksFollowTheClicks()
    {
        var lockNode = Mark("开锁");
        var order = On<ClickOrderCheck>(lockNode);
        // Every click node appends its own GameObject to order's record when it runs.
        GameObject Click(string name) { var g = Node(name); On<AddClickOrderAction>(g).clickOrderCheck = order; return g; }
        GameObject A = Click("A"), B = Click("B"), C = Click("C");
        order.CorrectOrder = new List<GameObject> { A, B, C };
        // Only the latest three clicks are kept, as the assertion after the second pass shows.
        order.MaxCount = 3;
        // The follow and include checks sit on plain objects and are called directly, not run as
        // nodes.
        var follow = On<FollowClickOrderCheck>(Go("中途"));
        follow.clickOrderCheck = order;
        var include = On<IncludeExcludeClickOrderCheck>(Go("包含"));
        include.clickOrderCheck = order;
        include.IncludeGos = new List<GameObject> { A, B };
        include.ExcludeGos = new List<GameObject> { C };
        // Passes only when both A and B are in the record and C is not.
        include.NeedIncludeAll = true;
        var clear = Node("清除");
        On<ClearClickOrderAction>(clear).clickOrderCheck = order;
        // The record C A B does not match A B C, so the lock node records nothing.
        foreach (var g in new[] { C, A, B, lockNode }) Run(g);
        Assert.Empty(marks);
        // C A B is not a prefix of the correct order, and it contains the excluded C.
        Assert.False(follow.Check() || include.Check());
        foreach (var g in new[] { C, lockNode }) Run(g);   // the first C drops out: A B C
        Assert.Equal(new[] { "开锁" }, marks);
        // A full match also counts as following the order.
        Assert.True(follow.Check());
        // After the clear, A B is a prefix of the correct order and contains A and B without C, so
        // both checks pass; the lock still needs C and does not fire again.
        foreach (var g in new[] { clear, A, B, lockNode }) Run(g);
        Assert.True(follow.Check() && include.Check());
        Assert.Single(marks);
    }

    Checkpoint Checkpoint(string id)
    {
        // Each checkpoint gets its own ID in save slot 1.
        var cp = ScriptableObject.CreateInstance<Checkpoint>();
        cp.ID = new IDRecorder { ID = id, SaveSlotID = 1 };
        // as SQLHandler does at its start for the checkpoints under Resources Data/
        typeof(Checkpoint).GetField("_sh", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cp, run.Container.Resolve<SQLHandler>());
        // Without the handler in _sh, Check and IsComplete would have no store to read or write.
        return cp;
    }

    [Fact]
    public void CheckpointsRecordKeysAndStepActionDoesTheFirstUnfinishedStep()
    {
        Checkpoint one = Checkpoint("第一步"), two = Checkpoint("第二步");
        // Builds a Mark node that checks cp under key 1, and a Step that runs that node and counts
        // as finished once cp is complete.
        StepAction.Step Step(string name, Checkpoint cp)
        {
            var check = On<CheckCheckpointAction>(Mark(name));
            check.checkpoint = new[] { cp };
            check.Key = 1;
            return new StepAction.Step { Action = Nc(check.gameObject), FinishCheckPoints = new List<Checkpoint> { cp } };
        }
        var steps = On<StepAction>(Node("步骤"));
        steps.Steps = new List<StepAction.Step> { Step("一", one), Step("二", two) };
        steps.AllCompleteAction = Nc(Mark("完成"));
        var gate = Mark("门");
        // The gate opens only when both checkpoints are complete.
        On<CheckpointCheck>(gate).checkpoints = new List<Checkpoint> { one, two };
        // Traced: gate fails, steps does step one (checks one), gate fails, steps does step two,
        // gate passes, and steps, finding nothing unfinished, runs AllCompleteAction.
        foreach (var g in new[] { gate, steps.gameObject, gate, steps.gameObject, gate, steps.gameObject }) Run(g);
        Assert.Equal(new[] { "一", "二", "门", "完成" }, marks);
        // one now also holds key 2, so unchecking key 1 below leaves it complete, while two,
        // checked only under key 1, becomes incomplete.
        one.Check(2);
        var undo = On<CheckCheckpointAction>(Node("撤销"));
        undo.checkpoint = new[] { one, two };
        undo.Uncheck = true;
        undo.Key = 1;
        Run(undo.gameObject);
        Assert.True(one.IsComplete && !two.IsComplete);
        // Clearing slot 1 removes one's remaining key too.
        var clear = On<ClearLevelSQLData>(Node("清除"));
        clear.SaveSlotId = 1;
        Run(clear.gameObject);
        Assert.False(one.IsComplete);
    }

    [Fact]
    public void ActivationWithKeySetsTheRecordedObjectsThroughReSetActivation()
    {
        GameObject Recorded(string name)   // its ID set before its Awake, as a level's object has it
        {
            var go = Go(name);
            // Deactivating before AddComponent holds back the recorder's Awake until activation,
            // so the ID below is already set when Awake runs.
            go.SetActive(false);
            go.AddComponent<ActivationRecorder>().ID = new IDRecorder { ID = name, SaveSlotID = 1 };
            run.Container.Inject(go);
            return go;
        }
        // unsaved is never activated and has no ID in any key list; it must stay inactive.
        GameObject fence = Recorded("栅栏"), unsaved = Recorded("木箱");
        fence.SetActive(true);
        GameObject Key(string name, bool on)
        {
            var key = On<ActivationWithKeyAction>(Node(name));
            // Both key actions target fence by the same ID and slot as its recorder.
            var ids = new List<IDRecorder> { new IDRecorder { ID = "栅栏", SaveSlotID = 1 } };
            key.ActiveIds = on ? ids : new List<IDRecorder>();
            key.DeactiveIds = on ? new List<IDRecorder>() : ids;
            return key.gameObject;
        }
        Run(Key("隐藏", false));
        // Hiding fence by ID leaves the unrelated recorded object inactive as well.
        Assert.False(fence.activeSelf || unsaved.activeSelf);
        Run(Key("显示", true));
        Assert.True(fence.activeSelf);
    }

    // Level 1 holds a chest that it shows (ID in system data), a door that it hides (ID in slot 1), and a node that swaps them.
    static void RecordedInLevel1() => Host.BuildAssets(() =>
    {
        // Edits the Level1 prefab under Resources, so every later Level1() instance contains these
        // objects.
        var level = Resources.Load<GameObject>("Levels/Level1").transform;
        GameObject Recorded(string name, bool unique)
        {
            var go = new GameObject(name);
            go.transform.SetParent(level);
            go.AddComponent<ActivationRecorder>().ID = new IDRecorder { ID = name, IsUnique = unique, SaveSlotID = 1 };
            return go;
        }
        // The chest's ID is marked unique and the door's is not.
        var (chest, door) = (Recorded("宝箱", true), Recorded("暗门", false));
        // The door is saved inactive in the prefab, so its default state is hidden.
        door.SetActive(false);
        var node = new GameObject("打开");
        node.transform.SetParent(level);
        node.AddComponent<NodeController>();
        var act = node.AddComponent<ActivationAction>();
        // Running this node hides the chest and shows the door.
        act.DeactivateGos.Add(chest);
        act.ActivateGos.Add(door);
    });

    [Fact]
    public void ARecordedObjectKeepsItsStateAfterARestartUntilClearAllSQLData()
    {
        const string chest = GameRun.Level + "/宝箱", door = GameRun.Level + "/暗门";
        // The prefab must be edited before Level1() instantiates it.
        RecordedInLevel1();
        Run(run.Level1().Find(GameRun.Level + "/打开"));
        // A new GameRun over the same DataPath acts as a restart that reads the saved data, and
        // the prefab is built again for it below.
        run = new GameRun(run.DataPath);
        RecordedInLevel1();
        // Both recorded objects come back in the state the node left them in, not in their prefab
        // defaults.
        Assert.True(!run.Level1().Find(chest).activeSelf && run.Find(door).activeSelf);
        var clear = On<ClearLevelSQLData>(Node("清除"));
        clear.SaveSlotId = 1;
        Run(clear.gameObject);
        Assert.False(run.Find(door).activeSelf || run.Find(chest).activeSelf);   // at once, in the open level
        // Clearing all data also resets the chest.
        Run(On<ClearAllSQLData>(Node("全清")).gameObject);
        Assert.True(run.Find(chest).activeSelf);
    }

    [Fact]
    public void ObjectActionsDoWhatTheirNamesSay()
    {
        GameObject shown = Go("出现"), hidden = Go("消失");
        shown.SetActive(false);
        var image = On<Image>(Go("按钮"));
        var red = new Color(1, 0, 0, 1);
        var animator = On<Animator>(Go("动画"));
        var text = On<Text>(Go("密码"));
        text.text = "1234";
        var tmp = On<Tmp>(Go("密码2"));
        tmp.text = "56";
        // A Mark node, so marks shows that its UnityEventAction ran alongside the other actions.
        var node = Mark("事件");
        var act = On<ActivationAction>(node);
        act.ActivateGos.Add(shown);
        act.DeactivateGos.Add(hidden);
        var pos = On<CQSetPos>(node);
        pos.target = text.transform;
        pos.pos = new Vector3(1, 2, 3);
        var color = On<CQChageUiColor>(node);
        color.image = image;
        color.toColor = red;
        // With on set, the action applies toColor and makes the image a raycast target.
        color.on = true;
        var trigger = On<CQplayTriAni>(node);
        trigger.ani = animator;
        trigger.triname = "打开";
        var clear = On<ClearTextAction>(node);
        clear.text = new List<Text> { text };
        clear.tmpText = new List<TMPro.TMP_Text> { tmp };
        Run(node);
        Assert.Equal(new[] { "事件" }, marks);
        Assert.True(shown.activeSelf && !hidden.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), text.transform.localPosition);
        Assert.True(image.color.Equals(red) && image.raycastTarget);
        // The host's Animator records the names of the triggers it receives.
        Assert.Equal(new[] { "打开" }, animator.Triggers);
        Assert.Equal("", text.text + tmp.text);
        // With on cleared, the second run turns raycastTarget off and leaves the colour red; the
        // blue is not applied.
        color.on = false;
        color.toColor = new Color(0, 0, 1, 1);
        Run(node);
        Assert.True(image.color.Equals(red) && !image.raycastTarget);
    }

    [Fact]
    public void BlackScreenCloseUpAndTalk()
    {
        // The full-screen overlay whose alpha the fades change.
        var overlay = run.Get<Image>("GameSceneManager");
        var black = On<BlackScreenAction>(Node("黑屏"));
        black.FadeTime = 0.2f;
        // Each mark appends the overlay alpha at the moment it runs: 1 while the screen is black,
        // 0 after the fade back.
        black.ActionInBlackScreen = Nc(Mark("黑", () => overlay.color.a));
        black.ActionAfterFinish = Nc(Mark("亮", () => overlay.color.a));
        // 0.7 s covers the fade in, the black action and the fade out, each fade taking 0.2 s.
        Run(black.gameObject, "0.7");
        Assert.Equal(new[] { "黑1", "亮0" }, marks);
        Assert.False(overlay.raycastTarget);

        Host.RegisterResource("特写1", new GameObject("特写1"));
        Host.RegisterResource("特写2", new GameObject("特写2"));
        var open = Node("打开特写");
        // Both actions sit on one node, so one run shows both features.
        On<ShowFeatureAction>(open).feature = Resources.Load<GameObject>("特写1");
        On<ShowFeatureAction>(open).feature = Resources.Load<GameObject>("特写2");
        var close = Node("关闭特写");
        On<CloseFeatureAction>(close);
        Run(open);
        var features = run.Find("SceneCanvas/FeatureRoot").transform;
        Assert.Equal(2, features.childCount);
        Run(close);
        // Closing removes one feature, and the one that remains is the first clone.
        Assert.Equal("特写1(Clone)", Assert.Single(features.Cast<Transform>()).name);

        var talk = ScriptableObject.CreateInstance<TalkInfoBase>();
        talk.Lines = new List<string> { "你好", "再见" };
        var say = On<ShowTalkAction>(Node("对话"));
        say.talk = talk;
        // Callback runs only after the last line has been clicked past.
        say.Callback = Nc(Mark("说完"));
        Run(say.gameObject);
        var line = run.Get<Text>("UICanvas/TalkPanel/Text");
        Assert.Equal("你好", line.text);
        // Each click moves the panel to the next line; a click on the last line closes the panel.
        run.Lines("call UICanvas/TalkPanel TalkPanel.Click", "wait 0.1");
        Assert.Equal("再见", line.text);
        Assert.DoesNotContain("说完", marks);
        run.Lines("call UICanvas/TalkPanel TalkPanel.Click", "wait 0.1");
        Assert.False(run.Find("UICanvas/TalkPanel").activeSelf);
        Assert.Contains("说完", marks);
    }

    [Fact]
    public void SceneHideButtonsAndBackToMenu()
    {
        var hide = Node("隐藏按钮");
        On<CQHideSrtTipBtn>(hide);
        // Hides the game panel.
        Run(hide);
        Assert.False(run.Find("UICanvas/GamePanel").activeSelf);
        var next = Node("下一关");
        On<ShowSceneAction>(next).Level = 2;
        // The scene change needs 0.3 s before the new level exists and the old one is gone.
        Run(next, "0.3");
        const string level2 = "SceneCanvas/SceneRoot/Level2(Clone)";
        Assert.NotNull(run.Find(level2));
        Assert.Null(run.Find(GameRun.Level));
        Assert.Equal("关卡2", run.Get<Text>("UICanvas/GamePanel/LevelText/Text").text);
        // The old level root no longer exists, so the node goes under the loaded Level2 clone.
        var back = Node("回菜单", level2);
        On<CQBackMenu>(back);
        Run(back);
        Assert.True(run.Find("UICanvas/MenuPanel").activeSelf);
        Assert.False(run.Find("UICanvas/GamePanel").activeSelf);
    }
}
