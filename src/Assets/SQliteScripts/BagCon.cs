/*
 * Scene-wide bag controller that keeps the item list, the crafting slot and the current selection,
 * using 999 as the empty value. Start builds the bag UI from Resources prefabs, gives it its own
 * sorting Canvas, finds the move controller, publishes instance and then randomises colours and
 * empties the list. GetItem, UseItem and UpdateShow keep bagRoot's children in step with the data:
 * child 0 shows hcItem and children 1 to maxcount show items in list order. Plot actions and
 * CQBagHeCheng read and write the public fields directly through instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;

public class BagCon : MonoBehaviour
{

    /// <summary>
    /// Supplies the colour tables and the islayanjing flag used in Init.
    /// </summary>
    [Inject]
    GameSceneManager gsm;
    /// <summary>
    /// Assigned in Start, so it stays null until this object's Start has run.
    /// </summary>
    public static BagCon instance;

    //最大道具拥有数量
    public int maxcount = 4;
    //制作格子里的道具
    public int hcItem = 999;

    //选中道具数字，999为空
    public int selectItem = 999;
    public GameObject moveConRoot;
    public GameObject BagRoot;
    public GameMoveCon gmc;
    public Transform bagRoot;
    /// <summary>
    /// Item ids in slot order; entry i is drawn on child i+1 of bagRoot.
    /// </summary>
    public List<int> items;
    public Transform getRoot;
    public Sprite[] itemImages;
    /// <summary>
    /// Read by CQBagHeCheng to decide whether a drop moves the crafting item back into the bag or
    /// puts an item into the crafting slot.
    /// </summary>
    public bool selecthc = false;
    /// <summary>
    /// Recipes as {ingredient, ingredient, result}; CQBagHeCheng accepts the ingredients in either
    /// order and ignores arrays whose length is not 3.
    /// </summary>
    public int[] hecheng1;
    public int[] hecheng2;
    public int[] hecheng3;

    //背景底板颜色变更
    public Image dimian;
    //镜子颜色变更
    public Image[] qiangbi;

    //是否可以走动 用于是否可以放大场景形式，用于解谜需求，放大操作无关不用这个
    public bool ismove = true;

    /// <summary>
    /// While true, CQDieOrYes waits before running its failure.
    /// </summary>
    public bool duseDieOrWin=false;

    /// <summary>
    /// Set to false by CQDieOrYes on failure.
    /// </summary>
    public bool isCon=false;
    // Start is called before the first frame update
    void Start()
    {
        // The added Canvas overrides sorting on the "Scene" layer at order 9.
        this.gameObject.AddComponent<Canvas>();
        transform.GetComponent<Canvas>().overrideSorting = true;
        transform.GetComponent<Canvas>().sortingLayerName = "Scene";
        transform.GetComponent<Canvas>().sortingOrder = 9;
        this.gameObject.AddComponent<GraphicRaycaster>();
        // Must run before Init and any slot access, because it puts the new slot prefabs at child
        // indices 0 to 4.
        InitNewBag();
        // Overrides any inspector value; UpdateShow relies on bagRoot having maxcount+1 slot
        // children.
        maxcount = 4;
        // The move controller is looked up as the "MoveCon" sibling under this object's parent.
        gmc = transform.parent.Find("MoveCon").GetComponent<GameMoveCon>();
        instance = this;
        Init();
    }

    void Init()
    {
        // The same index is used for color1 and color2, so floor and wall colours stay paired;
        // color2 must be at least as long as color1.
        int colorIndex = Random.Range(0, gsm.color1.Length);
        if (gsm.islayanjing)
        {
            // In this mode the floor gets a random opaque colour and every wall image shares a
            // second random one.
            dimian.color = new Color(Random.Range(0f, 1), Random.Range(0f, 1), Random.Range(0f, 1), 1);
            Color co = new Color(Random.Range(0f, 1), Random.Range(0f, 1), Random.Range(0f, 1), 1);
            for (int i = 0; i < qiangbi.Length; i++)
            {
                qiangbi[i].color = co;
            }
        }
        else
        {
            dimian.color = gsm.color1[colorIndex];
            for (int i = 0; i < qiangbi.Length; i++)
            {
                qiangbi[i].color = gsm.color2[colorIndex];
            }
        }
        //关闭游戏场景初始化的时候的道具栏
        for (int i = 0; i < 5; i++)
        {
            // Hides the five slots created by InitNewBag (crafting slot plus four item slots)
            // until UpdateShow fills them.
            bagRoot.GetChild(i).gameObject.SetActive(false);
        }
        // Replaces any inspector-set list, so every scene starts with an empty bag.
        items = new List<int>();
    }

    /// <summary>
    /// 拿道具
    /// </summary>
    /// <param name="item"></param>
    public void GetItem(int item)
    {

        // The item is only stored when there is room. UpdateShow ignores the id it is passed.
        if (items.Count < maxcount)
        {
            items.Add(item);
            UpdateShow(item);
        }

        // The pickup panel shows the item sprite even when a full bag dropped the item.
        getRoot.GetChild(0).GetChild(1).GetComponent<Image>().sprite = itemImages[item];
        getRoot.gameObject.SetActive(true);
    }
    /// <summary>
    /// 刷新显示
    /// </summary>
    public void UpdateShow(int item)
    {
        // All item slots are hidden first, so slots emptied by a removal disappear. Example: items
        // [2,7] shows sprites 2 and 7 on children 1 and 2, while children 3 and 4 stay hidden.
        for (int i = 0; i < maxcount; i++)
        {
            print(i + 1);
            bagRoot.GetChild(i + 1).gameObject.SetActive(false);
        }
        for (int i = 0; i < items.Count; i++)
        {
            bagRoot.GetChild(i + 1).GetComponent<Image>().enabled = true;
            bagRoot.GetChild(i + 1).GetComponent<BagItem>().itemid = items[i];
            bagRoot.GetChild(i + 1).GetComponent<Image>().sprite = itemImages[items[i]];
            bagRoot.GetChild(i + 1).GetChild(0).GetComponent<Image>().sprite = itemImages[items[i]];
            // The child overlay image gets the same sprite but starts hidden.
            bagRoot.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
            bagRoot.GetChild(i + 1).gameObject.SetActive(true);
        }
        // The crafting slot is hidden unless hcItem holds an id.
        bagRoot.GetChild(0).gameObject.SetActive(false);
        if (hcItem != 999)
        {
            bagRoot.GetChild(0).GetComponent<Image>().enabled = true;
            bagRoot.GetChild(0).GetComponent<BagItem>().itemid = hcItem;
            bagRoot.GetChild(0).GetComponent<Image>().sprite = itemImages[hcItem];
            bagRoot.GetChild(0).GetChild(0).GetComponent<Image>().sprite = itemImages[hcItem];
            bagRoot.GetChild(0).GetChild(0).gameObject.SetActive(false);
            bagRoot.GetChild(0).gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 使用道具
    /// </summary>
    /// <param name="iid"></param>
    public void UseItem(int iid = 999)
    {
        int thing;
        // With no argument the current selection is used up.
        if (iid != 999)
        {
            thing = iid;
        }
        else
        {
            thing = selectItem;
        }
        // The bag list is checked before the crafting slot, so if both hold the id only the bag
        // copy is removed. Item slots are redrawn as in UpdateShow, without touching the crafting
        // slot.
        if (items.Contains(thing))
        {
            items.Remove(thing);
            for (int i = 0; i < maxcount; i++)
            {
                bagRoot.GetChild(i + 1).gameObject.SetActive(false);
            }
            for (int i = 0; i < items.Count; i++)
            {
                bagRoot.GetChild(i + 1).GetComponent<Image>().enabled = true;
                bagRoot.GetChild(i + 1).GetComponent<BagItem>().itemid = items[i];
                bagRoot.GetChild(i + 1).GetComponent<Image>().sprite = itemImages[items[i]];
                bagRoot.GetChild(i + 1).GetChild(0).GetComponent<Image>().sprite = itemImages[items[i]];
                bagRoot.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
                bagRoot.GetChild(i + 1).gameObject.SetActive(true);
            }
        }
        else if(hcItem == thing)
        {
            hcItem = 999;
            bagRoot.GetChild(0).gameObject.SetActive(false);
        }
        // The selection is cleared even when the id was in neither place.
        selectItem = 999;
    }
    /// <summary>
    /// 是否有该道具
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsHaveItem(int id)
    {
        // Only the bag list is checked; an item in the crafting slot counts as not held.
        return items.Contains(id);
    }

    public void WinOrDieHidePanel()
    {
        moveConRoot.SetActive(false);
        BagRoot.SetActive(false);
    }
    void InitNewBag()
    {
        // The scene's bag background is made fully transparent.
        bagRoot.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        for (int i = 1; i <= 5; i++)
        {
            // The slots already placed in the scene are hidden but kept, and are pushed behind the
            // new prefab slots.
            bagRoot.transform.Find("item" + i).gameObject.SetActive(false);
        }

        // Sibling order matters: i5 at 0 becomes the crafting slot and i1 to i4 at 1 to 4 become
        // item slots, which is the layout UpdateShow and UseItem index by.
        GameObject i5 = Instantiate(Resources.Load<GameObject>("NewBag/i5"), bagRoot);
        i5.transform.SetSiblingIndex(0);
        GameObject i1 = Instantiate(Resources.Load<GameObject>("NewBag/i1"), bagRoot);
        i1.transform.SetSiblingIndex(1);
        GameObject i2 = Instantiate(Resources.Load<GameObject>("NewBag/i2"), bagRoot);
        i2.transform.SetSiblingIndex(2);
        GameObject i3 = Instantiate(Resources.Load<GameObject>("NewBag/i3"), bagRoot);
        i3.transform.SetSiblingIndex(3);
        GameObject i4 = Instantiate(Resources.Load<GameObject>("NewBag/i4"), bagRoot);
        i4.transform.SetSiblingIndex(4);
        // CreatItem and ITEM1 are appended after the existing children.
        Instantiate(Resources.Load<GameObject>("NewBag/CreatItem"), bagRoot);

        Instantiate(Resources.Load<GameObject>("NewBag/ITEM1"), bagRoot);


        // The side panels go under bagRoot's parent at indices 0 and 1, so they come before their
        // siblings and are drawn behind them.
        GameObject iright = Instantiate(Resources.Load<GameObject>("NewBag/道具栏右"), bagRoot.parent);
        iright.transform.SetSiblingIndex(0);
        GameObject ileft = Instantiate(Resources.Load<GameObject>("NewBag/道具栏左"), bagRoot.parent);
        ileft.transform.SetSiblingIndex(1);
    }

}
