/*
 * Checks every listed checkpoint with the same Key, or unchecks them when Uncheck is set, then
 * finishes at once.
 */
using UnityEngine;
public class CheckCheckpointAction : NodeCompleteAction
{
    public Checkpoint[] checkpoint;
    public bool Uncheck;
    public int Key;
    public override string GetTypeName() => "检测点/解锁检查点";
    public override void OnComplete()
    {
        for (int i = 0; i < checkpoint.Length; i++)
        {
            if (Uncheck) checkpoint[i]?.UnCheck(Key);
            else checkpoint[i]?.Check(Key);
        }
        FinishActing = true;
    }
}
