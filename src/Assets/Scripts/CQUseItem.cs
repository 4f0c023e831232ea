/*
 * Completes its node when the player releases the matching bag item over this object's 2D trigger.
 * Entering the trigger arms iscan, or, with checkPage set, arms it only while
 * BagCon.instance.gmc.nowMoveIndex equals usePageIndex. Update then waits for a left mouse release
 * and compares BagCon.instance.selectItem with itemIndex. OnComplete may consume an item, chains
 * to ActionAfterFinish and disarms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine.EventSystems;

public class CQUseItem : NodeCompleteAction, IPointerEnterHandler, IPointerExitHandler
{

    public bool iscan=false;
    public int itemIndex;
    public bool checkPage;
    public int usePageIndex;
    public NodeController ActionAfterFinish;
    public override string GetTypeName()
    {
        return "沙雕系/使用物品";
    }

    public override void OnComplete()
    {
        // An item is consumed only when isXiaoHao is set; isQiangZhiUse chooses whether itemIndex
        // or 999 is passed to BagCon.
        if (isXiaoHao)
        {
            if (isQiangZhiUse)
            {
                BagCon.instance.UseItem(itemIndex);
                
            }
            else
            {
                BagCon.instance.UseItem(999);
            }
        }
        if (ActionAfterFinish != null)
        {
            ActionAfterFinish.CheckCompletion();
        }
        iscan = false;
        FinishActing = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }
    public IEnumerator Up()
    {
        // Waiting one frame before disarming lets an Update in the exit frame still handle a mouse
        // release that happened in that frame.
        yield return 0;
        iscan = false;
    }
    private void Update()
    {
        if (iscan&&Input.GetMouseButtonUp(0))
        {
            print(BagCon.instance.selectItem);
            if (BagCon.instance.selectItem == itemIndex)
            {
                print("使用道具" + itemIndex);
                OnComplete();
            }
            // Any release while armed disarms, even a non-matching one, so the object must enter
            // the trigger again before another try.
            iscan = false;
            
        }
    }
    public bool isXiaoHao = true;
    public bool isQiangZhiUse;
    private void OnTriggerExit2D(Collider2D col)
    {
        StartCoroutine(Up());
        print("退出使用范围");
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (checkPage)
        {
            if (BagCon.instance.gmc.nowMoveIndex == usePageIndex)
            {
                print("进入使用范围");
                iscan = true;
            }
        }
        else
        {
            print("进入使用范围");
            iscan = true;
        }
    }
}
