/*
 * Passes only while none of the listed NodeControllers is complete; an empty list passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExcludeConditionCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<NodeController> Controllers;
    public bool Check()
    {
        return Controllers.All(n => !n.IsComplete);
    }

    public string GetTypeName() => "排除条件检测";
}
