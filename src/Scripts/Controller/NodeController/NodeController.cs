/*
 * Completes a node once every INodeCompletionCheck on its object passes, then gives CommandHandler
 * one observable that runs each NodeCompleteAction's observable in turn. With no checks, All is
 * true, so the node completes on the first call.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

//节点：所有检测通过后，依次执行物体上的所有操作
public class NodeController : MonoBehaviour
{
    [Inject] private CommandHandler _ch;
    public bool IsComplete { get; private set; }

    public void CheckCompletion()
    {
        if (!GetComponents<INodeCompletionCheck>().All(n => n.Check())) return;
        IsComplete = true;
        _ch.ExecuteCommand(GetObservable());
    }

    //依次执行所有操作，每个操作执行完毕后再执行下一个
    public IObservable<Unit> GetObservable()
    {
        return GetComponents<NodeCompleteAction>().Select(n => n.GetObservable()).Concat();
    }
}
