/*
 * Invokes the UnityEvent set up in the inspector synchronously, then finishes at once.
 */
using UnityEngine.Events;

public class UnityEventAction : NodeCompleteAction
{
    public UnityEvent events;
    public override string GetTypeName() => "挂载事件并触发";
    public override void OnComplete()
    {
        events.Invoke();
        FinishActing = true;
    }
}
