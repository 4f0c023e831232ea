/*
 * Removes each listed item from the inventory in array order, then finishes; an empty array just
 * finishes.
 */
using System;
using Zenject;

public class DeleteItemAction : NodeCompleteAction
{
    public ItemInfoBase[] items;
    [Inject] private IInventoryManager _im;
    public override string GetTypeName() => "道具相关/删除道具";

    public override void OnComplete()
    {
        Array.ForEach(items, i =>
        {
            _im.DeleteItem(i);
        });
        FinishActing = true;
    }
}
