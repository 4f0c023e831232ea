/*
 * Level asset that adds a level number to SceneInfoBase, creatable from the asset menu.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "创建关卡")]
public class SceneInfo : SceneInfoBase
{
    public int Level;
}
