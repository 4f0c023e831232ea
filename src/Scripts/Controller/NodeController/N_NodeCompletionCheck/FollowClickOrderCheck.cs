/*
 * Passes while the recorded clicks form a prefix of the correct order, e.g. A, B against A, B, C.
 * An empty record always passes, and a record longer than the order fails.
 */
using System.Linq;
using UnityEngine;

public class FollowClickOrderCheck : MonoBehaviour, INodeCompletionCheck
{
    public ClickOrderCheck clickOrderCheck;
    public bool Check()
    {
        return clickOrderCheck.CurrentOrder.SequenceEqual(clickOrderCheck.CorrectOrder.Select(n => n.name).Take(clickOrderCheck.CurrentOrder.Count));
    }

    public string GetTypeName() => "点击顺序/物体点击顺序中途检测";
}
