/*
 * Shows a TalkInfoBase conversation and takes an observable to run once it ends.
 */
using System;
using UniRx;

public interface ITalkManager
{
    void ShowTalk(TalkInfoBase talk, IObservable<Unit> callback);
}
