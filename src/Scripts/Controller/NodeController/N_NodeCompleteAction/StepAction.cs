/*
 * Runs the action of the first step, in list order, whose checkpoints are not all complete, or
 * AllCompleteAction when none remain. It finishes when that node's observable completes. A step
 * with no checkpoints counts as done, because All is true on an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class StepAction : NodeCompleteAction
{
    public List<Step> Steps;
    public NodeController AllCompleteAction;

    public override string GetTypeName() => "根据检测点进行步骤操作";
    public override async void OnComplete()
    {
        var todo = Steps.Where(n => !n.FinishCheckPoints.All(m => m.IsComplete)).ToList();
        if (todo.Count > 0)
            await todo[0].Action.GetObservable().ToUniTask();
        else
            await AllCompleteAction.GetObservable().ToUniTask();
        FinishActing = true;
    }

    [Serializable]
    public class Step
    {
        public NodeController Action;
        public List<Checkpoint> FinishCheckPoints;
    }
}
