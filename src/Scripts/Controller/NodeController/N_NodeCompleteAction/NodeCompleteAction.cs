/*
 * Base class for completion actions. GetObservable wraps StartAction as a coroutine observable
 * that waits StartDelay seconds and calls OnComplete. It then emits every frame until the subclass
 * sets FinishActing, and completes.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

public abstract class NodeCompleteAction : MonoBehaviour, INodeControllerComponent
{
    public float StartDelay;
    protected bool FinishActing;

    public IObservable<Unit> GetObservable()
    {
        return Observable.FromCoroutine(a => StartAction(a));
    }
    public abstract string GetTypeName();
    private IEnumerator StartAction(IObserver<Unit> observer)
    {
        // The flag is reset at each run, so one instance can be replayed; a subclass that never
        // sets it keeps the observable running forever.
        FinishActing = false;
        yield return new WaitForSeconds(StartDelay);
        OnComplete();
        while (!FinishActing)
        {
            observer.OnNext(Unit.Default);
            yield return null;
        }
        // One final value follows the loop, so subscribers get at least one OnNext even when
        // OnComplete finishes synchronously.
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
    public abstract void OnComplete();
}
