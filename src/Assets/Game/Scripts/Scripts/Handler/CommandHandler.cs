/*
 * Runs queued IObservable<Unit> actions one at a time. The head of ActionQueue is subscribed, and
 * each queued action removes itself on completion, cancel or error, which starts the next head.
 * The suspend flag stops new heads from starting but does not stop the one in progress. cd holds
 * the subscriptions so the running action can be cancelled.
 */
using UnityEngine;
using UniRx;
using System;

public class CommandHandler
{
    public CommandHandler()
    {
        suspend = new BoolReactiveProperty(false);
        ActionQueue = new ReactiveCollection<IObservable<Unit>>();
        cd = new CompositeDisposable();

        // The three observers start an action when it is added to an empty queue, start the next
        // head after a removal, and on resume start the head unless it is the one already running,
        // so it is not subscribed twice.
        ActionQueue.ObserveAdd().Where(_ => suspend.Value == false && ActionQueue.Count == 1)
            .Subscribe(_ => (running = ActionQueue[0]).Subscribe().AddTo(cd));
        ActionQueue.ObserveRemove().Where(_ => suspend.Value == false && ActionQueue.Count > 0)
            .Subscribe(_ => (running = ActionQueue[0]).Subscribe().AddTo(cd));
        suspend.Where(a => a == false && ActionQueue.Count > 0 && ActionQueue[0] != running)
            .Subscribe(_ => (running = ActionQueue[0]).Subscribe().AddTo(cd));
    }

    private ReactiveCollection<IObservable<Unit>> ActionQueue;
    private CompositeDisposable cd;
    private BoolReactiveProperty suspend;
    private IObservable<Unit> running;

    public enum ExecuteType
    {
        DontExecuteWhenActionExist,
        AddToQueue,
        AddToQueueAsFirst,
        CancelCurrentAndAddToQueueAsFirst,
        FreeAction
    }
    
    public void ExecuteCommand(IObservable<Unit> observable, ExecuteType executeType = ExecuteType.AddToQueue)
    {
        observable = observable.DoOnError(e => Debug.Log(e));
        switch (executeType)
        {
            case ExecuteType.DontExecuteWhenActionExist:
                // When anything is queued, including the running head, the action is dropped with
                // no callback.
                if (ActionQueue.Count == 0)
                {
                    // The lambdas capture the variable observable, which holds this wrapped
                    // sequence by the time they run, so Remove finds the same instance that was
                    // added.
                    observable = observable.DoOnCompleted(() => ActionQueue.Remove(observable)).DoOnCancel(() => ActionQueue.Remove(observable)).DoOnError(_ => ActionQueue.Remove(observable));
                    ActionQueue.Add(observable);
                }
                break;
            case ExecuteType.AddToQueue:
                observable = observable.DoOnCompleted(() => ActionQueue.Remove(observable)).DoOnCancel(() => ActionQueue.Remove(observable)).DoOnError(_ => ActionQueue.Remove(observable));
                ActionQueue.Add(observable);
                break;
            case ExecuteType.AddToQueueAsFirst:
                observable = observable.DoOnCompleted(() => ActionQueue.Remove(observable)).DoOnCancel(() => ActionQueue.Remove(observable)).DoOnError(_ => ActionQueue.Remove(observable));
                if (ActionQueue.Count > 0)
                {
                    // Index 1 puts it behind the running head, so it runs next without
                    // interrupting.
                    ActionQueue.Insert(1, observable);
                }
                else
                {
                    ActionQueue.Add(observable);
                }
                break;
            case ExecuteType.CancelCurrentAndAddToQueueAsFirst:
                // While suspended, the add and remove observers start nothing. cd.Clear disposes
                // the subscriptions started so far, which cancels the one in progress, and setting
                // suspend back to false lets the suspend observer start the new head.
                suspend.Value = true;
                cd.Clear();
                observable = observable.DoOnCompleted(() => ActionQueue.Remove(observable)).DoOnCancel(() => ActionQueue.Remove(observable)).DoOnError(_ => ActionQueue.Remove(observable));
                if (ActionQueue.Count > 0)
                {
                    ActionQueue.Insert(0, observable);
                }
                else
                {
                    ActionQueue.Add(observable);
                }
                suspend.Value = false;
                break;
            case ExecuteType.FreeAction:
                // Subscribed at once, outside the queue and cd, so it runs alongside queued
                // actions and cd.Clear does not cancel it.
                observable.Subscribe();
                break;
        }
    }

    public void Suspend()
    {
        suspend.Value = true;
    }

    public void Resume()
    {
        suspend.Value = false;
    }
}
