/*
 * Plays level 2 through GameRun's command lines and checks the bag: getting, compounding, using
 * and crafting items, the galleries this unlocks, and the item actions that reach the bag. Each
 * test starts a new run with level 2 unlocked and its listed pickup nodes already run. It then
 * adds nodes of its own with Node, fires them with Run and reads the result through Bag,
 * PlayerPrefs and Show. Bag slots are named i1, i2 and on in the order of Bag(run).items, so
 * removing an item renumbers the ones after it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BagTests
{
    /// <summary>
    /// L is the level 2 clone, B the row of bag item slots, and Craft the crafting slot that items
    /// are dragged into; ITEM1(Clone) in the same row takes them back out.
    /// </summary>
    const string L = "SceneCanvas/SceneRoot/Level2(Clone)", B = L + "/Bag/Items/", Craft = B + "CreatItem(Clone)",
        River = L + "/Game/View2/河", Menu = "UICanvas/MenuPanel/";

    static GameRun Level2(params string[] pickups)
    {
        var run = new GameRun();
        // nowlockLevel 1 makes level 2 clickable on the select panel, the same value that winning
        // level 1 leaves in MenuAndLevelTests.
        PlayerPrefs.SetInt("nowlockLevel", 1);
        run.Lines("call GameSceneManager GameSceneManager.ShowSelectPanel",
            "call UICanvas/SelectPanel/Levels/Level2 NodeController.CheckCompletion", "wait 0.6");
        foreach (var p in pickups) Run(run, L + "/Game/" + p);
        return run;
    }

    static void Run(GameRun run, string node) => run.Lines("call " + node + " NodeController.CheckCompletion", "wait 0.1");

    // A node of the level holding action T, as a level would hold it.
    static T Node<T>(GameRun run, string name, string parent = L) where T : Component
    {
        // run.Add injects the object while it is still inactive; T is added once it is active, so
        // the second Inject is what gives T its dependencies.
        var go = run.Add<NodeController>(parent, name).gameObject;
        var c = go.AddComponent<T>();
        run.Container.Inject(go);
        return c;
    }

    static BagCon Bag(GameRun run) => run.Get<BagCon>(L + "/Bag");
    /// <summary>
    /// Output collects every show line of the run, so it is cleared first and the result holds only
    /// this command's text.
    /// </summary>
    static string Show(GameRun run, string path) { run.Output.GetStringBuilder().Clear(); run.Lines("show " + path); return run.Output.ToString(); }

    [Fact]
    public void GetItemFillsTheBagShowsItGotUnlocksItAndCompoundsUpToMaxcount()
    {
        var run = Level2("View0/木棍");
        Assert.Contains("i1(Clone) sprite=木棍", Show(run, B + "i1(Clone)"));
        Assert.Contains("Icon sprite=木棍", Show(run, L + "/Bag/Get"));
        // Unlock keys are the item index plus one: the stick, index 1, sets itemislock2, just as
        // the rod, index 3, later sets itemislock4.
        Assert.Equal(1, PlayerPrefs.GetInt("itemislock2"));
        var rod = Node<CQGetItem>(run, "rod");
        // compoundItems {1, 2} are the parts looked for in the bag; the stick already supplies 1,
        // so at the first run only 2 is missing.
        rod.isCompound = true; rod.itemIndex = 2; rod.compoundItems = new[] { 1, 2 }; rod.compoundItemIndex = 3;
        Run(run, L + "/rod"); // parts missing: gives the rope
        Assert.Equal(new[] { 1, 2 }, Bag(run).items);
        Run(run, L + "/rod"); // all parts held: takes them, gives the rod
        Assert.Equal(new[] { 3 }, Bag(run).items);
        Assert.Contains("i1(Clone) sprite=鱼竿", Show(run, B + "i1(Clone)"));
        Node<CQGetItem>(run, "key");
        for (int i = 0; i < 4; i++) Run(run, L + "/key");
        // Four runs leave three copies of item 0 beside the rod, so the fourth adds nothing; each
        // copy takes its own slot, up to i4.
        Assert.Equal(new[] { 3, 0, 0, 0 }, Bag(run).items);
        Assert.Contains("i4(Clone) sprite=钥匙", Show(run, B + "i4(Clone)"));
    }

    [Fact]
    public void ItemDraggedOntoItsTargetInItsViewIsUsedAndRunsTheWin()
    {
        var run = Level2("View0/木棍");
        Node<CQGetItem>(run, "rod").itemIndex = 3;
        Run(run, L + "/rod");
        run.Drag(B + "i2(Clone)", River); // in view 1: checkPage keeps it out
        run.Lines("call " + L + "/MoveCon GameMoveCon.MoveBtn 1", "wait 0.5").Drag(B + "i1(Clone)", River); // the stick: not its item
        Assert.Equal(new[] { 1, 3 }, Bag(run).items);
        Assert.False(run.Logged("胜利"));
        // The 1.5 wait lets the win play through to the panel before the log lines and the ending
        // image are checked.
        run.Drag(B + "i2(Clone)", River).Lines("wait 1.5");
        Assert.True(run.Logged("使用道具3") && run.Logged("胜利"));
        Assert.Equal(new[] { 1 }, Bag(run).items);
        Assert.Contains("结局图 sprite=结局3", Show(run, "UICanvas/WinOrDie/Win"));
    }

    [Fact]
    public void UseItemWithoutXiaoHaoKeepsTheItemAndStillRunsItsFollowUp()
    {
        var run = Level2("View0/木棍");
        var after = run.Add<NodeController>(L, "after");
        var use = Node<CQUseItem>(run, "target", L + "/Game/View1");
        use.itemIndex = 1; use.isXiaoHao = false; use.ActionAfterFinish = after;
        run.Drag(B + "i1(Clone)", L + "/Game/View1/target");
        Assert.True(after.IsComplete);
        Assert.Equal(new[] { 1 }, Bag(run).items);
    }

    [Fact]
    public void CraftSlotTakesAnItemCraftsTheRecipeAndGivesItBack()
    {
        var run = Level2("View0/木棍", "View1/绳子");
        Node<CQGetItem>(run, "key");
        Run(run, L + "/key");
        run.Drag(B + "i3(Clone)", Craft).Drag(B + "i1(Clone)", Craft); // key in the slot, stick fits no recipe with it
        // hcItem holds the index in the craft slot: 0 while the key sits there, 999 once the slot
        // is empty again.
        Assert.Equal(0, Bag(run).hcItem);
        Assert.Equal(new[] { 1, 2 }, Bag(run).items);
        Assert.Contains("i5(Clone) sprite=钥匙", Show(run, B + "i5(Clone)"));
        run.Drag(B + "i5(Clone)", B + "ITEM1(Clone)"); // back to the bag
        Assert.Equal(new[] { 1, 2, 0 }, Bag(run).items);
        Assert.Equal(999, Bag(run).hcItem);
        // Moving the stick out shifts the rope into i1, so the second drag takes it; items go from
        // {1, 2, 0} to {2, 0} to {0}, and the rod 3 is appended.
        run.Drag(B + "i1(Clone)", Craft).Drag(B + "i1(Clone)", Craft); // stick, then rope: hecheng1 gives the rod
        Assert.Equal(new[] { 0, 3 }, Bag(run).items);
        Assert.Equal(999, Bag(run).hcItem);
        Assert.Equal(1, PlayerPrefs.GetInt("itemislock4"));
        Assert.Contains("i2(Clone) sprite=鱼竿", Show(run, B + "i2(Clone)"));
    }

    [Fact]
    public void SecondAndThirdRecipesCraftToo()
    {
        foreach (var second in new[] { true, false })
        {
            var run = Level2("View0/木棍", "View1/绳子");
            var bag = Bag(run);
            bag.hecheng1 = new int[0];
            (second ? ref bag.hecheng2 : ref bag.hecheng3) = new[] { 2, 1, 0 };
            run.Drag(B + "i1(Clone)", Craft).Drag(B + "i1(Clone)", Craft);
            Assert.Equal(new[] { 0 }, bag.items);
            Assert.Equal(1, PlayerPrefs.GetInt("itemislock1"));
        }
    }

    [Fact]
    public void GalleriesShowUnlockedEntriesWithNewMarksUntilOpenedAndHintsForLockedEndings()
    {
        // 跳河 in View2 runs level 2's death ending 结局2; the 1.5 wait lets it finish before BackMenu
        // rebuilds the galleries.
        var run = Level2("View0/木棍", "View2/跳河").Lines("wait 1.5", "call GameSceneManager GameSceneManager.BackMenu", "wait 0.2");
        var items = Show(run, Menu + "ItemPanel/Root");
        Assert.Contains("1 color=(1,1,1,1)\n    Frame color=(1,1,1,1)\n    Picture sprite=木棍 color=(1,1,1,1)\n    New color", items);
        // Entry 0 has never been got, so it is drawn without raycast and with its frame hidden.
        Assert.Contains("0 color=(1,1,1,1) raycast=off\n    Frame (inactive)", items);
        Assert.DoesNotContain("New (inactive)", Show(run, Menu + "ItemBtn"));
        run.Lines("call " + Menu + "ItemPanel ItemPanelManager.Click " + Menu + "ItemPanel/Root/1");
        Assert.Contains("Text text=\"一根结实的木棍\"", Show(run, Menu + "ItemPanel/Show"));
        Assert.Contains("New (inactive)", Show(run, Menu + "ItemPanel/Root/1"));
        Assert.Contains("New (inactive)", Show(run, Menu + "ItemBtn"));

        Assert.Contains("Picture sprite=结局2 color=(1,1,1,1)\n    New color", Show(run, Menu + "EndPanel/Root"));
        Assert.DoesNotContain("New (inactive)", Show(run, Menu + "EndBtn"));
        // End entries are offset by one: Root/0 is ending 1, still locked, so clicking it gives
        // its tip, while Root/1 holds 结局2.
        run.Lines("call " + Menu + "EndPanel EndPanelManager.Click " + Menu + "EndPanel/Root/0");
        Assert.Contains("text=\"提示:\\n门需要什么打开？\"", Show(run, Menu + "EndPanel/Tip"));
        run.Lines("call " + Menu + "EndPanel EndPanelManager.Click " + Menu + "EndPanel/Root/1");
        Assert.Contains("Image sprite=结局2", Show(run, Menu + "EndPanel/Show"));
        Assert.Contains("New (inactive)", Show(run, Menu + "EndBtn"));
    }

    [Fact]
    public void InventoryActionsGetDeleteAndFocusTheDraggedItemThroughTheBag()
    {
        var run = Level2();
        var stick = Resources.Load<ItemInfoBase>("Data/Items/木棍");
        Node<GetItemAction>(run, "get").item = stick;
        Run(run, L + "/get");
        Assert.Contains("Icon sprite=木棍", Show(run, L + "/Bag/Get"));
        var focus = Node<FocusItemCheck>(run, "focus");
        focus.Item = stick;
        var other = Node<FocusItemCheck>(run, "other");
        other.Item = Resources.Load<ItemInfoBase>("Data/Items/绳子");
        Run(run, L + "/focus");
        Assert.False(focus.GetComponent<NodeController>().IsComplete); // not dragged
        // down starts a drag on slot i1 and up ends it; both checks run in between, and only the
        // one whose Item matches the dragged stick completes.
        run.Lines("down " + B + "i1(Clone)");
        Run(run, L + "/focus"); Run(run, L + "/other");
        run.Lines("up " + B + "i1(Clone)", "wait 0.1");
        Assert.True(focus.GetComponent<NodeController>().IsComplete);
        Assert.False(other.GetComponent<NodeController>().IsComplete);
        Node<DeleteItemAction>(run, "delete").items = new[] { stick };
        Run(run, L + "/delete");
        Assert.Empty(Bag(run).items);
        Assert.Contains("i1(Clone) (inactive)", Show(run, B + "i1(Clone)"));
    }

    [Fact]
    public void ItemTuJianUnlocksTheItemInTheGalleryWithItsNewMark()
    {
        var run = Level2();
        // itemIndex 1 lands on gallery entry 0, the 钥匙 item, which fits the same plus-one offset
        // as the unlock keys.
        Node<CQONItemTuJian>(run, "tujian").itemIndex = 1;
        Run(run, L + "/tujian");
        run.Lines("call GameSceneManager GameSceneManager.BackMenu", "wait 0.2");
        Assert.Contains("Picture sprite=钥匙 color=(1,1,1,1)\n  New color", Show(run, Menu + "ItemPanel/Root/0"));
    }
}
