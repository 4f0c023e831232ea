/*
 * When the node completes, it either recolors the image to toColor and lets it receive raycasts,
 * or only stops it receiving raycasts and leaves its color as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CQChageUiColor : NodeCompleteAction
{
    public Image image;
    public Color toColor;
    public bool on;
    public override string GetTypeName()
    {
        return "沙雕系/改变ui颜色和是否可点击";
    }

    public override void OnComplete()
    {
        if (on)
        {
            image.color = toColor;
            image.raycastTarget = true;
        }
        else
        {
            image.raycastTarget = false;
        }
        FinishActing = true;
    }
}
