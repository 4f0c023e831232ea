/*
 * Contract for adding, removing and reading the focused item, each identified by ItemInfoBase.
 */
using UnityEngine;

public interface IInventoryManager
{
    void GetItem(ItemInfoBase item, Transform getItemImage);
    void DeleteItem(ItemInfoBase item);
    ItemInfoBase GetFocusItem();
}
