/*
 * When the node completes, it calls CheckCompletion on ifFinish if target is active itself, or on
 * elseFinish if it is not; a null branch is skipped.
 */
using UnityEngine;

public class CQIFELSE : NodeCompleteAction
{
    public GameObject target;
    public NodeController ifFinish;
    public NodeController elseFinish;
    public override string GetTypeName()
    {
        return "沙雕系/判断物体关闭If Else型操作";
    }

    public override void OnComplete()
    {
        if (target.activeSelf)
        {
            if (ifFinish != null)
            {
                ifFinish.CheckCompletion();
            }
        }
        else
        {
            if (elseFinish != null)
            {
                elseFinish.CheckCompletion();
            }
        }
        FinishActing = true;
    }
}
