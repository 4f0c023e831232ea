/*
 * Gives the player an item through BagCon when the node completes. When itemaddspriteglDic maps
 * the item's image name to a key, it also sets the PlayerPrefs flag "itemislock" plus that key to
 * 1. In compound mode it first checks that every index in compoundItems is in the bag. If so, it
 * uses them all up and gives compoundItemIndex; otherwise it gives itemIndex.
 */
using UnityEngine;
using Zenject;

public class CQGetItem : NodeCompleteAction
{
    public int itemIndex;
    public int compoundItemIndex;
    public bool isCompound;
    public int[] compoundItems;

    public int tujianIndex;
    [Inject]
    GameSceneManager gsm;
    public override string GetTypeName()
    {
        return "沙雕系/得到物品";
    }

    public override void OnComplete()
    {

        if (isCompound)
        {
            // isok stays true only if no ingredient is missing; the loop does not stop early.
            bool isok = true;
            for (int i = 0; i < compoundItems.Length; i++)
            {
                if (!BagCon.instance.IsHaveItem(compoundItems[i]))
                {
                    isok = false;
                }
            }
            if (isok)
            {
                // Ingredients are consumed only after all of them were found, so a partial set
                // leaves the bag untouched.
                for (int i = 0; i < compoundItems.Length; i++)
                {
                    BagCon.instance.UseItem(compoundItems[i]);
                }
                // A successful combine writes no itemislock flag, unlike the other two paths.
                BagCon.instance.GetItem(compoundItemIndex);
            }
            else
            {
                // The flag key is looked up by the name of the image at itemIndex in
                // BagCon.itemImages; with no match, no flag is written.
                if (gsm.ipm.itemaddspriteglDic.ContainsKey(BagCon.instance.itemImages[itemIndex].name))
                {
                    PlayerPrefs.SetInt("itemislock" + gsm.ipm.itemaddspriteglDic[BagCon.instance.itemImages[itemIndex].name], 1);
                }
                BagCon.instance.GetItem(itemIndex);
            }
        }
        else
        {
            print(itemIndex);
            print(BagCon.instance.itemImages[itemIndex].name + "|||");
            print(gsm.ipm.itemaddspriteglDic.Count);
            if (gsm.ipm.itemaddspriteglDic.ContainsKey(BagCon.instance.itemImages[itemIndex].name))
            {
                PlayerPrefs.SetInt("itemislock" + gsm.ipm.itemaddspriteglDic[BagCon.instance.itemImages[itemIndex].name], 1);

            }
            else
            {
                print("没有该道具的key" + BagCon.instance.itemImages[itemIndex].name);
            }
          
            // Sound effect acs[5] plays only on the plain, non-compound path.
            SoundController.instance.PlaySoundEffect(SoundController.instance.acs[5], false);
            BagCon.instance.GetItem(itemIndex);
        }
       
        FinishActing = true;
    }
}
