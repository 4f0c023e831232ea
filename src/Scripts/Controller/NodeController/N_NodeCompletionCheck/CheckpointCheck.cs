/*
 * Passes when every checkpoint is complete; with the inverted flag set, it passes when at least
 * one is not. On an empty list these give true and false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
public class CheckpointCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<Checkpoint> checkpoints;
    public bool 检测未完成;

    public bool Check()
    {
        if(!检测未完成)  return checkpoints.All(n => n.IsComplete);
        else return checkpoints.Any(n=>!n.IsComplete);
    }

    public string GetTypeName() => "检查点完成检测";
}
