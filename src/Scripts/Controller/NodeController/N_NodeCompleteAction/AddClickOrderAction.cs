/*
 * Appends this GameObject's name to the linked ClickOrderCheck's recorded sequence, then finishes
 * at once.
 */
using UnityEngine;
public class AddClickOrderAction : NodeCompleteAction
{
    public ClickOrderCheck clickOrderCheck;
    public override string GetTypeName() => "点击顺序/添加点击顺序";
    public override void OnComplete()
    {
        clickOrderCheck.AddClick(gameObject);
        FinishActing = true;
    }
}
