/*
 * Completion action that turns the listed objects on or off. It goes through an object's
 * ActivationRecorder when one is present, unless IgnoreActivationRecorder is set. Activations run
 * before deactivations, so an object in both lists ends up inactive, and the action finishes
 * synchronously.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivationAction : NodeCompleteAction
{
    public List<GameObject> ActivateGos = new List<GameObject>();
    public List<GameObject> DeactivateGos = new List<GameObject>();
    public bool IgnoreActivationRecorder;
    public override string GetTypeName() => "物体操作/激活或隐藏物体";
    public override void OnComplete()
    {
        
        foreach (var go in ActivateGos)
        {
            if (go.GetComponent<ActivationRecorder>() && !IgnoreActivationRecorder)
                go.GetComponent<ActivationRecorder>().SetActive(true);
            else
                go.SetActive(true);
        }
        foreach (var go in DeactivateGos)
        {
            if (go.GetComponent<ActivationRecorder>() && !IgnoreActivationRecorder)
                go.GetComponent<ActivationRecorder>().SetActive(false);
            else 
                go.SetActive(false);
        }
        FinishActing = true;
    }
}
