/*
 * Passes each inventory call to BagCon.instance by item index; the focused item is found by
 * scanning every ItemInfoBase under Resources "Data/" for BagCon's selectItem.
 */
using System.Linq;
using UnityEngine;

//道具系统，交给当前关卡的背包(BagCon)
public class InventoryManager : IInventoryManager
{
    public void GetItem(ItemInfoBase item, Transform getItemImage)
    {
        BagCon.instance.GetItem(item.itemIndex);
    }

    public void DeleteItem(ItemInfoBase item)
    {
        BagCon.instance.UseItem(item.itemIndex);
    }

    //当前拖动的道具
    public ItemInfoBase GetFocusItem()
    {
        // A selectItem of 999 returns null without any lookup.
        if (BagCon.instance.selectItem == 999) return null;
        return Resources.LoadAll<ItemInfoBase>("Data/").FirstOrDefault(n => n.itemIndex == BagCon.instance.selectItem);
    }
}
