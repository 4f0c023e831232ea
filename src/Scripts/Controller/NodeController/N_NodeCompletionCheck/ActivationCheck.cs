/*
 * Passes only when every ActiveGo object is itself active and every InactiveGo object is not.
 * activeSelf ignores parent state, and empty lists pass.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class ActivationCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<GameObject> ActiveGo;
    public List<GameObject> InactiveGo;
    public bool Check()
    {
        if (ActiveGo.All(n => n.activeSelf))
            return InactiveGo.All(n => !n.activeSelf);
        return false;
    }

    public string GetTypeName() => "检测物体状态";
}
