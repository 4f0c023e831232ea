/*
 * An asset that stores only an item's index; Scenes creates one per item sprite.
 */
using UnityEngine;

//道具信息，itemIndex为道具在背包图片(BagCon.itemImages)中的序号
[CreateAssetMenu(menuName = "创建道具")]
public class ItemInfoBase : ScriptableObject
{
    public int itemIndex;
}
