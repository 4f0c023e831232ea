/*
 * Tests the recorded click names against an include list and an exclude list, in one of two modes
 * chosen by NeedIncludeAll.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IncludeExcludeClickOrderCheck : MonoBehaviour, INodeCompletionCheck
{
    public ClickOrderCheck clickOrderCheck;
    public List<GameObject> IncludeGos;
    public List<GameObject> ExcludeGos;
    public bool NeedIncludeAll;
    public bool Check()
    {
        var includes = IncludeGos.Select(n => n.name);
        var excludes = ExcludeGos.Select(n => n.name);
        // Without NeedIncludeAll, every click must be an include name and not an exclude name, and
        // an empty record passes. With it, no exclude may appear and every include must appear at
        // least once, in any order. E.g. includes A, B with clicks B, X, A passes.
        return !NeedIncludeAll ?
            clickOrderCheck.CurrentOrder.All(n => includes.Contains(n) && !excludes.Contains(n))
            : excludes.All(n => !clickOrderCheck.CurrentOrder.Contains(n)) &&
            includes.All(n => clickOrderCheck.CurrentOrder.Contains(n));
    }

    public string GetTypeName() => "点击顺序/物体点击顺序包含检测";
}
