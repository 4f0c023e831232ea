/*
 * Fails when no item is focused. Otherwise it passes for any focused item when Item is unset, or
 * only when the focused item is Item.
 */
using UnityEngine;
using Zenject;

public class FocusItemCheck : MonoBehaviour, INodeCompletionCheck
{
    [Inject] private IInventoryManager _im;
    public ItemInfoBase Item;

    public bool Check()
    {
        if (!_im.GetFocusItem())
        {
            return false;
        }
        if (!Item) return true;
        return _im.GetFocusItem() == Item;
    }

    public string GetTypeName() => "道具相关/选中道具检测";
}
