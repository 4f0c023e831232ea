/*
 * Handles releasing a dragged bag item over this collider and runs the bag's crafting rules
 * against the shared BagCon state. The 2D trigger callbacks set iscan while something overlaps,
 * and Update acts only on the left-button release that happens during that overlap. If the
 * selection came from the crafting slot, the crafting item goes back into the bag list. Otherwise,
 * dropping on the crafting slot either fills an empty slot or tries the three recipes. After each
 * release iscan is cleared, so one overlap handles at most one drop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CQBagHeCheng : MonoBehaviour
{
    /// <summary>
    /// Set by OnTriggerEnter2D and cleared by OnTriggerExit2D or after a release is handled, so
    /// clicks made without an overlapping collider are ignored.
    /// </summary>
    public bool iscan = false;
    /// <summary>
    /// Marks this object as the crafting slot; only then can a bag item be dropped in or combined.
    /// </summary>
    public bool isHCItem = false;
    GameSceneManager gsm;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // BagCon state is read at release time, so whoever starts the drag must already have set
        // selectItem and selecthc.
        if (iscan)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Debug.Log(BagCon.instance.selectItem);
                if (BagCon.instance.selecthc)
                {
                    // 999 is BagCon's empty sentinel for selectItem and hcItem throughout.
                    if (BagCon.instance.selectItem != 999)
                    {
                        // A full bag (Count equal to maxcount) leaves the crafting item where it
                        // is.
                        if (BagCon.instance.items.Count < BagCon.instance.maxcount)
                        {
                            if (BagCon.instance.hcItem != 999)
                            {
                                BagCon.instance.items.Add(BagCon.instance.hcItem);
                                BagCon.instance.hcItem = 999;
                                BagCon.instance.UpdateShow(1);
                            }
                        }
                        print("从合成到普通格子");
                    }
                }
                else
                {
                    if (isHCItem)
                    {
                        // Dropping nothing into the crafting slot does nothing.
                        if (BagCon.instance.selectItem != 999)
                        {
                            // An empty crafting slot simply takes the dragged item out of the bag
                            // list.
                            if (BagCon.instance.hcItem == 999)
                            {
                                BagCon.instance.hcItem = BagCon.instance.selectItem;
                                BagCon.instance.items.Remove(BagCon.instance.selectItem);
                                BagCon.instance.UpdateShow(1);
                            }
                            else
                            {
                                // Each recipe is copied into a list only when it has exactly three
                                // entries: two ingredients, then the result. A recipe of any other
                                // length is skipped by the Length checks below.
                                List<int> hc1 = new List<int>();
                                if (BagCon.instance.hecheng1.Length == 3)
                                {

                                    hc1.Add(BagCon.instance.hecheng1[0]);
                                    hc1.Add(BagCon.instance.hecheng1[1]);
                                    hc1.Add(BagCon.instance.hecheng1[2]);

                                }
                                List<int> hc2 = new List<int>();
                                if (BagCon.instance.hecheng2.Length == 3)
                                {

                                    hc2.Add(BagCon.instance.hecheng2[0]);
                                    hc2.Add(BagCon.instance.hecheng2[1]);
                                    hc2.Add(BagCon.instance.hecheng2[2]);

                                }
                                List<int> hc3 = new List<int>();
                                if (BagCon.instance.hecheng3.Length == 3)
                                {
                                    hc3.Add(BagCon.instance.hecheng3[0]);
                                    hc3.Add(BagCon.instance.hecheng3[1]);
                                    hc3.Add(BagCon.instance.hecheng3[2]);
                                }
                                // isok stops later recipes from being tried once one has crafted,
                                // so at most one result comes from a drop.
                                bool isok = false;
                                if (BagCon.instance.hecheng1.Length == 3)
                                {
                                    // Only the two ingredient positions are searched, so the
                                    // result id in the crafted slot can never count as an
                                    // ingredient.
                                    if (hc1.GetRange(0, 2).Contains(BagCon.instance.hcItem))
                                    {
                                        // Removing the crafting item from the copy leaves the
                                        // other ingredient at index 0, so ingredient order does
                                        // not matter. Example: recipe {3,5,8} with hcItem 5
                                        // becomes [3,8] and matches selectItem 3; with hcItem 3 it
                                        // becomes [5,8] and matches selectItem 5. Either way item
                                        // 8 is crafted.
                                        hc1.Remove(BagCon.instance.hcItem);
                                        if (hc1[0] == BagCon.instance.selectItem)
                                        {
                                            // The dragged ingredient leaves the bag before GetItem
                                            // runs, which frees a slot when it was in the bag list
                                            // so the capacity check in GetItem can pass.
                                            BagCon.instance.items.Remove(BagCon.instance.selectItem);
                                            // The crafting slot is emptied one frame later by the
                                            // coroutine, which then refreshes the display again.
                                            StartCoroutine(ZeroHCItem());
                                            BagCon.instance.GetItem(BagCon.instance.hecheng1[2]);


                                            // The gallery unlock is looked up by the result
                                            // sprite's name. When that name has no entry, only a
                                            // log message is printed and nothing is unlocked.
                                            if (GameSceneManager.instance.ipm.itemaddspriteglDic.ContainsKey(BagCon.instance.itemImages[BagCon.instance.hecheng1[2]].name))
                                            {
                                                print(GameSceneManager.instance.ipm.itemaddspriteglDic.Count);
                                                // The unlock is stored as a PlayerPrefs integer of 1
                                                // under "itemislock" plus the mapped value.
                                                PlayerPrefs.SetInt("itemislock" + GameSceneManager.instance.ipm.itemaddspriteglDic[BagCon.instance.itemImages[BagCon.instance.hecheng1[2]].name], 1);
                                                print("合成道具图鉴解锁");
                                            }
                                            else
                                            {
                                                print("没有该道具的key" + BagCon.instance.itemImages[BagCon.instance.hecheng1[2]].name);
                                            }

                                            isok = true;

                                        }
                                    }

                                }

                                if (BagCon.instance.hecheng2.Length == 3)
                                {
                                    // Recipe two is tried only when recipe one did not craft; its
                                    // steps mirror recipe one.
                                    if (!isok)
                                    {
                                        if (hc2.GetRange(0, 2).Contains(BagCon.instance.hcItem))
                                        {
                                            hc2.Remove(BagCon.instance.hcItem);
                                            if (hc2[0] == BagCon.instance.selectItem)
                                            {
                                                BagCon.instance.items.Remove(BagCon.instance.selectItem);
                                                StartCoroutine(ZeroHCItem());
                                                BagCon.instance.GetItem(BagCon.instance.hecheng2[2]);

                                                if (GameSceneManager.instance.ipm.itemaddspriteglDic.ContainsKey(BagCon.instance.itemImages[BagCon.instance.hecheng2[2]].name))
                                                {
                                                    PlayerPrefs.SetInt("itemislock" + GameSceneManager.instance.ipm.itemaddspriteglDic[BagCon.instance.itemImages[BagCon.instance.hecheng2[2]].name], 1);
                                                    print("合成道具图鉴解锁");
                                                }
                                                else
                                                {
                                                    print("没有该道具的key" + BagCon.instance.itemImages[BagCon.instance.hecheng2[2]].name);
                                                }

                                                isok = true;
                                            }
                                        }
                                    }

                                }
                                if (BagCon.instance.hecheng3.Length == 3)
                                {
                                    // Recipe three is the last candidate, with the same steps as
                                    // the first two.
                                    if (!isok)
                                    {
                                        if (hc3.GetRange(0, 2).Contains(BagCon.instance.hcItem))
                                        {
                                            hc3.Remove(BagCon.instance.hcItem);
                                            if (hc3[0] == BagCon.instance.selectItem)
                                            {
                                                BagCon.instance.items.Remove(BagCon.instance.selectItem);
                                                StartCoroutine(ZeroHCItem());
                                                BagCon.instance.GetItem(BagCon.instance.hecheng3[2]);
                                                if (GameSceneManager.instance.ipm.itemaddspriteglDic.ContainsKey(BagCon.instance.itemImages[BagCon.instance.hecheng3[2]].name))
                                                {
                                                    PlayerPrefs.SetInt("itemislock" + GameSceneManager.instance.ipm.itemaddspriteglDic[BagCon.instance.itemImages[BagCon.instance.hecheng3[2]].name], 1);
                                                    print("合成道具图鉴解锁");
                                                }
                                                else
                                                {
                                                    print("没有该道具的key" + BagCon.instance.itemImages[BagCon.instance.hecheng3[2]].name);
                                                }

                                            }
                                        }
                                    }

                                }

                            }
                        }
                        print("放入合成");
                    }


                }

                // Cleared on every release, whichever branch ran, so the next drop needs a fresh
                // trigger enter.
                iscan = false;
            }
        }
    }


    /// <summary>
    /// Any collider entering arms the drop handler; the collider is only logged, not checked.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        print(col.name);

        iscan = true;
    }

    public IEnumerator Up()
    {
        yield return 0;
        iscan = false;
    }
    /// <summary>
    /// Yields one frame, then empties the crafting slot and redraws the bag.
    /// </summary>
    public IEnumerator ZeroHCItem()
    {
        yield return 0;
        BagCon.instance.hcItem = 999;
        BagCon.instance.UpdateShow(1);
    }
    /// <summary>
    /// Leaving the overlap disarms the handler, so a release after moving away does nothing.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {

        iscan = false;
        print("退出使用范围");
    }
}
