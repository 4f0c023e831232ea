/*
 * Starts the talk, passing Callback's observable (or null when unset) to the talk manager, and
 * finishes immediately rather than when the talk ends.
 */
using UnityEngine;
using Zenject;

public class ShowTalkAction : NodeCompleteAction
{
    [Inject] private ITalkManager _tm;
    public TalkInfoBase talk;
    public NodeController Callback;
    public override string GetTypeName() => "对话/显示对话";
    public override void OnComplete()
    {
        _tm.ShowTalk(talk, Callback? Callback.GetObservable():null);
        FinishActing = true;
    }
}
