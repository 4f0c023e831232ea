/*
 * Plot-node action that flips on at each completion, so starting false the first call turns it on.
 * It then asks onAfterFinish or offAfterFinish, matching the new state, to check completion,
 * skipping a null target.
 */
using UnityEngine;

public class CQONOFF:NodeCompleteAction
{
    public bool on;
    public NodeController onAfterFinish;
    public NodeController offAfterFinish;
    public override string GetTypeName()
    {
        return "沙雕系/开关型事件";
    }

    public override void OnComplete()
    {
        on = !on;
        if (!on)
        {
            if (offAfterFinish != null)
            {
                offAfterFinish.CheckCompletion();
            }
        }
        else
        {
            if (onAfterFinish != null)
            {
                onAfterFinish.CheckCompletion();
            }
        }
        FinishActing = true;
    }
}
