/*
 * Passes item and getItemImage to the inventory manager's GetItem and finishes at once, without
 * waiting for anything that call starts.
 */
using UnityEngine;
using Zenject;

public class GetItemAction : NodeCompleteAction
{
    public ItemInfoBase item;
    public Transform getItemImage;
    [Inject] private IInventoryManager _im = default;

    public override string GetTypeName() => "道具相关/拾取道具";
    public override void OnComplete()
    {
        _im.GetItem(item, getItemImage);
        FinishActing = true;
    }
}
