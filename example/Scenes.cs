/*
 * Register builds all the game's content in code and hands it to Host. Item sprites become
 * ItemInfoBase assets under Data/Items, the bag prefabs and two level prefabs are registered as
 * resources, and StartScene and GameScene are registered as builders for scene indices 0 and 1.
 * Builders give objects the names and child orders the scripts look up, and fill script fields
 * directly or, where they are not public members, by reflection through Set. The static items and
 * endings arrays are shared state: they must be filled first, because the level builders run
 * inside Register and GameScene reads them later.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

// The two scenes, the level prefabs and the bag prefabs, built in code with the names and child orders the scripts look up.
// Art is blank: named sprites; sound is audio clips with a length.
public static class Scenes
{
    /// <summary>
    /// A sprite's position in items is the itemIndex of its ItemInfoBase and its place in
    /// BagCon.itemImages; endings are indexed by ending number minus one.
    /// </summary>
    static Sprite[] items, endings;

    public static void Register()
    {
        items = Sprites("钥匙", "木棍", "绳子", "鱼竿");
        endings = Sprites("结局1", "结局2", "结局3");
        // Each asset's itemIndex is its array position, so 钥匙 is 0, 木棍 1, 绳子 2 and 鱼竿 3, the
        // numbers Level1 and Level2 pass to Pickup and Target.
        for (int i = 0; i < items.Length; i++)
        {
            var info = ScriptableObject.CreateInstance<ItemInfoBase>();
            info.name = items[i].name;
            info.itemIndex = i;
            Host.RegisterResource("Data/Items/" + info.name, info);
        }
        BagPrefabs();
        // The level builders run here, inside Prefab, and read items and endings, so both arrays
        // must already be set.
        Level(1, Level1);
        Level(2, Level2);
        Host.RegisterScene(0, StartScene);
        Host.RegisterScene(1, GameScene);
    }

    static Sprite[] Sprites(params string[] names)
    {
        var sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++) sprites[i] = new Sprite { name = names[i] };
        return sprites;
    }

    /// <summary>
    /// The clip is mono at 44100 samples per second, so its length in samples is seconds times
    /// 44100, truncated: 0.3 s gives 13230 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// The parent is tested through Unity's object-to-bool check, and the active flag is applied
    /// after parenting, so passing false yields an inactive child.
    /// </summary>
    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static Image Img(GameObject go, Sprite sprite = null)
    {
        var image = go.AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    static Text Txt(GameObject parent, string name, string text = "")
    {
        var t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Looks up a public or non-public instance field by name on the runtime type; a name the type
    /// lacks makes GetField return null, and SetValue then throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    // A prefab: built while inactive, registered as an asset, then active (copies are active).
    static GameObject Prefab(string path, System.Action<GameObject> build)
    {
        // The object name is the text after the last '/': "NewBag/i5" gives "i5", and a path with
        // no '/' keeps the whole string.
        var root = Go(path.Substring(path.LastIndexOf('/') + 1), null, false);
        build(root);
        Host.RegisterResource(path, root);
        root.SetActive(true);
        return root;
    }

    static void StartScene()
    {
        var context = Go("SceneContext").AddComponent<SceneContext>();
        // The start scene loads its installer from Resources by name, while GameScene creates a
        // new GameSceneInstaller instance instead.
        context.Installers = new List<ScriptableObjectInstaller> { Resources.Load<StartSceneInstaller>("StartSceneInstaller") };

        var start = Go("StartSceneManager");
        var ssm = start.AddComponent<StartSceneManager>();
        ssm.loadPanel = Go("LoadPanel", start);
        ssm.InfoText = Txt(ssm.loadPanel, "Text", "加载中");

        var sound = Go("SoundController").AddComponent<SoundController>();
        sound.StartBackgroundMusicAudioClip = Clip("背景音乐", 60);
        sound.acs = new[] { Clip("点击", 0.3f), Clip("移动", 0.3f), Clip("音效2", 0.5f), Clip("音效3", 0.5f), Clip("音效4", 0.5f),
            Clip("拾取", 0.5f), Clip("失败", 1.5f), Clip("胜利", 1.5f) };

        var two = Go("TwoChoiceMessage").AddComponent<TwoChoiceMessagePanel>();
        // Both message panels are built inactive under their managers and stay hidden until shown.
        two.Panel = Go("Panel", two.gameObject, false);
        two.MessageText = Txt(two.Panel, "Message");
        two.ChoiceAText = Txt(Go("ChoiceA", two.Panel), "Text");
        two.ChoiceBText = Txt(Go("ChoiceB", two.Panel), "Text");

        var image = Go("ImageMessage").AddComponent<ImageMessagePanel>();
        image.Panel = Go("Panel", image.gameObject, false);
        image.MessageImage = Img(Go("Image", image.Panel));
        image.MessageText = Txt(image.Panel, "Message");
    }

    static void GameScene()
    {
        var context = Go("SceneContext").AddComponent<SceneContext>();
        context.Installers = new List<ScriptableObjectInstaller> { ScriptableObject.CreateInstance<GameSceneInstaller>() };

        var ui = Go("UICanvas");
        ui.AddComponent<Canvas>();
        var menu = Go("MenuPanel", ui);
        Go("lyj", Go("bg", menu)).AddComponent<Animator>().enabled = false;
        // The item gallery has no tip box and the ending gallery has one; each badge counts the
        // entries of its gallery, 4 items and 3 endings.
        var ipm = Gallery<ItemPanelManager>(menu, "ItemPanel", "Data/Items", items, false);
        ipm.cni = Badge(menu, "ItemBtn", "itemislock", "newItemislock", items.Length);
        var epm = Gallery<EndPanelManager>(menu, "EndPanel", "Data/Ends", endings, true);
        epm.cni = Badge(menu, "EndBtn", "endislock", "newendislock", endings.Length);
        var buyAd = Go("BuyAdBtn", menu);
        Img(buyAd);

        // SelectPanel is created inline as the parent of Levels, which is why selectPanel is later
        // taken from levels.transform.parent.
        var levels = Go("Levels", Go("SelectPanel", ui));
        var unlock = levels.AddComponent<CQLevelUnLock>();
        unlock.start = 1;
        unlock.end = 2;
        unlock.endLevel = 30;
        // There is one button for each registered level, 1 and 2, and each ShowSceneAction carries
        // its level number.
        for (int i = 1; i <= 2; i++)
        {
            var button = Go("Level" + i, levels);
            Img(button);
            button.AddComponent<NodeController>();
            button.AddComponent<ShowSceneAction>().Level = i;
            Txt(button, "Text", i.ToString());
            Img(Go("Passed", button));
        }

        var game = Go("GamePanel", ui);
        Txt(Go("LevelText", game), "Text");
        Img(Go("SetBtn", game));
        var tipPanel = Go("TipPanel", game);
        var tips = tipPanel.AddComponent<CQTipPanelManager>();
        tips.ts = Resources.Load<TextAsset>("Data/Tips");
        tips.root = Go("Tips", tipPanel).transform;
        // Builds four tip slots, Tip0 to Tip3, each with a Text and a Lock image.
        for (int i = 0; i < 4; i++)
        {
            var tip = Go("Tip" + i, tips.root.gameObject);
            Txt(tip, "Text");
            Img(Go("Lock", tip));
        }
        Img(Go("TipBtn", game));
        var music = Go("Music", Go("SetPanel", game, false));
        Go("On", music);
        // The music toggle starts with On active and Off inactive.
        Go("Off", music, false);

        var winOrDie = Go("WinOrDie", ui);
        var win = Go("Win", winOrDie);
        Img(Go("结局图", win));
        Img(Go("NextBtn", win));
        var die = Go("Die", winOrDie);
        die.AddComponent<CanvasGroup>();
        Img(Go("结局图", die));
        Img(Go("LookAdBtn", die));
        // CQWinOrDiePanel sits on Die beside its CanvasGroup and is given the tip manager built
        // above.
        var panel = die.AddComponent<CQWinOrDiePanel>();
        panel.cqpm = tips;
        panel.tip = Go("Tip", die);
        Txt(Go("Content", Go("Bg", panel.tip)), "Text");

        // The talk panel starts inactive; TalkPanel.ShowTalk activates it.
        var talk = Go("TalkPanel", ui, false).AddComponent<TalkPanel>();
        talk.TalkText = Txt(talk.gameObject, "Text");

        var sceneCanvas = Go("SceneCanvas");
        Go("SceneCamera", sceneCanvas).AddComponent<Camera>();
        var sceneRoot = Go("SceneRoot", sceneCanvas);
        var featureRoot = Go("FeatureRoot", sceneCanvas);

        var gsmGo = Go("GameSceneManager");
        // A fully transparent black image with raycastTarget off, so it does not catch clicks.
        var black = Img(gsmGo);
        black.color = new Color(0, 0, 0, 0);
        black.raycastTarget = false;
        var gsm = gsmGo.AddComponent<GameSceneManager>();
        // SceneRoot, FeatureRoot and UIRoot go through reflection; the remaining fields are
        // assigned directly.
        Set(gsm, "SceneRoot", sceneRoot);
        Set(gsm, "FeatureRoot", featureRoot);
        Set(gsm, "UIRoot", ui);
        gsm.menuPanel = menu;
        gsm.selectPanel = levels.transform.parent.gameObject;
        gsm.gamePanel = game;
        gsm.winOrDieRoot = winOrDie;
        gsm.buyadBtn = buyAd;
        gsm.ipm = ipm;
        gsm.color1 = new[] { new Color(0.9f, 0.8f, 0.6f, 1), new Color(0.6f, 0.8f, 0.9f, 1) };
        gsm.color2 = new[] { new Color(0.5f, 0.4f, 0.3f, 1), new Color(0.3f, 0.4f, 0.5f, 1) };
    }

    // Item or ending gallery: Root holds the entry template first ([0] frame, [1] picture, [2] new mark), then the entries.
    static T Gallery<T>(GameObject parent, string name, string data, Sprite[] sprites, bool hasTip) where T : MonoBehaviour
    {
        var go = Go(name, parent);
        var root = Go("Root", go);
        var item = Go("Item", root, false);
        Img(item);
        Img(Go("Frame", item));
        Img(Go("Picture", item));
        Img(Go("New", item));
        var show = Go("Show", go, false);
        var card = Go("Card", show);
        Img(Go("Image", card));
        Txt(card, "Text");
        var manager = go.AddComponent<T>();
        // Set throws unless T declares fields named ts, sprites, item, root and showRoot, plus
        // tipRoot when hasTip is true.
        Set(manager, "ts", Resources.Load<TextAsset>(data));
        Set(manager, "sprites", sprites);
        Set(manager, "item", item);
        Set(manager, "root", root.transform);
        Set(manager, "showRoot", show.transform);
        if (hasTip)
        {
            var tip = Go("Tip", go, false);
            Img(Go("Bg", tip));
            Txt(Go("Box", tip), "Text");
            Set(manager, "tipRoot", tip.transform);
        }
        return manager;
    }

    static CQCheckNewItem Badge(GameObject parent, string name, string key1, string key2, int count)
    {
        var button = Go(name, parent);
        Img(button);
        var check = button.AddComponent<CQCheckNewItem>();
        check.saveKey1 = key1;
        check.saveKey2 = key2;
        check.count = count;
        check.lockGo = Go("New", button);
        return check;
    }

    // NewBag/*: the craft slot i5, the bag slots i1..i4 (BagItem with its drag image z), the craft and return targets.
    static void BagPrefabs()
    {
        // Prefabs i1 to i4 are bag slots and i5 is the craft slot, the only one with isHeChengItem
        // true.
        for (int i = 1; i <= 5; i++)
        {
            bool craft = i == 5;
            Prefab("NewBag/i" + i, go =>
            {
                Img(go);
                go.AddComponent<BagItem>().isHeChengItem = craft;
                // Each slot's z child starts inactive and carries its own collider.
                var z = Go("z", go, false);
                Img(z);
                z.AddComponent<BoxCollider2D>();
            });
        }
        // CreatItem and ITEM1 differ only in isHCItem, which is true on CreatItem.
        Prefab("NewBag/CreatItem", go => { Img(go); go.AddComponent<BoxCollider2D>(); go.AddComponent<CQBagHeCheng>().isHCItem = true; });
        Prefab("NewBag/ITEM1", go => { Img(go); go.AddComponent<BoxCollider2D>(); go.AddComponent<CQBagHeCheng>(); });
        Prefab("NewBag/道具栏右", go => Img(go));
        Prefab("NewBag/道具栏左", go => Img(go));
    }

    static void Level(int level, System.Action<GameObject, GameObject[]> build)
    {
        // The build callback runs inside Prefab while the root is inactive; the SceneInfo
        // registered after it points at the finished prefab.
        var prefab = Prefab("Levels/Level" + level, root =>
        {
            var game = Go("Game", root);
            var floor = Img(Go("地面", game));
            var wall = Img(Go("墙", game));
            // Three views, View0 to View2: Level1 uses view 1 and Level2 uses all three.
            var views = new GameObject[3];
            for (int i = 0; i < 3; i++) views[i] = Go("View" + i, game);
            var move = Go("MoveCon", root);
            var gmc = move.AddComponent<GameMoveCon>();
            gmc.gameRoot = game.transform;
            gmc.leftBtn = Go("Left", move);
            gmc.rightBtn = Go("Right", move);
            var bagGo = Go("Bag", root);
            var bag = bagGo.AddComponent<BagCon>();
            bag.BagRoot = bagGo;
            bag.moveConRoot = move;
            var slots = Go("Items", bagGo);
            Img(slots);
            for (int i = 1; i <= 5; i++) Img(Go("item" + i, slots));
            bag.bagRoot = slots.transform;
            var get = Go("Get", bagGo, false);
            var getPanel = Go("Panel", get);
            Img(Go("Bg", getPanel));
            Img(Go("Icon", getPanel));
            bag.getRoot = get.transform;
            bag.itemImages = items;
            // hecheng1 holds item indices 1, 2 and 3 (木棍, 绳子, 鱼竿); the other two lists are empty
            // arrays rather than null.
            bag.hecheng1 = new[] { 1, 2, 3 };
            bag.hecheng2 = new int[0];
            bag.hecheng3 = new int[0];
            bag.dimian = floor;
            bag.qiangbi = new[] { wall };
            // The level's own builder runs last, once Game, MoveCon and Bag exist, so it can add
            // nodes to the views.
            build(root, views);
        });
        var info = ScriptableObject.CreateInstance<SceneInfo>();
        info.Level = level;
        info.SceneGo = prefab;
        Host.RegisterResource("Data/Levels/Level" + level, info);
    }

    static GameObject Node(string name, GameObject parent)
    {
        var go = Go(name, parent);
        Img(go);
        go.AddComponent<NodeController>();
        return go;
    }

    static void Pickup(GameObject view, string name, int itemIndex)
    {
        // The pickup's ActivationAction lists the node itself, so it is the node that gets
        // deactivated.
        var go = Node(name, view);
        go.AddComponent<CQGetItem>().itemIndex = itemIndex;
        go.AddComponent<ActivationAction>().DeactivateGos.Add(go);
    }

    /// <summary>
    /// Ending numbers start at 1: ending 3 uses endings[2] and stores 3 in tujianIndex, and an
    /// ending of 0 would throw.
    /// </summary>
    static GameObject WinNode(GameObject root, int level, int ending)
    {
        var go = Node("胜利", root);
        go.AddComponent<CqOnLevel>().index = level;
        var win = go.AddComponent<CQWin>();
        win.sp = endings[ending - 1];
        win.tujianIndex = ending;
        return go;
    }

    static CQUseItem Target(GameObject view, string name, int itemIndex, GameObject after)
    {
        var go = Go(name, view);
        Img(go);
        go.AddComponent<BoxCollider2D>();
        var use = go.AddComponent<CQUseItem>();
        use.itemIndex = itemIndex;
        // after must carry a NodeController, as every node from Node and WinNode does; otherwise
        // GetComponent returns null.
        use.ActionAfterFinish = after.GetComponent<NodeController>();
        return use;
    }

    // Level 1: pick up the key, use it on the door.
    static void Level1(GameObject root, GameObject[] views)
    {
        // The key is item 0 in view 1, and the door takes item 0 and leads to ending 1.
        Pickup(views[1], "钥匙", 0);
        Target(views[1], "门", 0, WinNode(root, 1, 1));
    }

    // Level 2: pick up a stick and a rope, craft a fishing rod, fish in the river in the right view; jumping in dies.
    static void Level2(GameObject root, GameObject[] views)
    {
        Pickup(views[0], "木棍", 1);
        Pickup(views[1], "绳子", 2);
        // The river takes item 3, 鱼竿, which is never picked up and so must be crafted; it leads to
        // ending 3.
        var river = Target(views[2], "河", 3, WinNode(root, 2, 3));
        river.checkPage = true;
        river.usePageIndex = 2;
        // Jumping shows endings[1] and records ending 2, the same 1-based numbering WinNode uses.
        var jump = Node("跳河", views[2]).AddComponent<CQDieOrYes>();
        jump.sp = endings[1];
        jump.tujianIndex = 2;
    }
}
