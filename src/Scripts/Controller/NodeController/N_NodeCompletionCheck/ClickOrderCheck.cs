/*
 * Records clicked object names in order and passes when the record exactly equals CorrectOrder's
 * names. Matching is by name, so objects with the same name count as one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class ClickOrderCheck : MonoBehaviour, INodeCompletionCheck
{
    [Header("根据名字判断，勿重名")]
    public List<GameObject> CorrectOrder;
    public List<string> CurrentOrder => currentOrder.ToList();
    private List<string> currentOrder = new List<string>();
    public int MaxCount;
    public void AddClick(GameObject go)
    {
        currentOrder.Add(go.name);
        // A MaxCount of 0 means no limit; otherwise the oldest click is dropped. E.g. with
        // MaxCount 3, clicks A, B, C, D leave B, C, D.
        if (MaxCount != 0 && MaxCount < currentOrder.Count) currentOrder.RemoveAt(0);
    }
    public void Clear()
    {
        currentOrder.Clear();
    }
    public bool Check()
    {
        return currentOrder.SequenceEqual(CorrectOrder.Select(n => n.name));
    }
    public string GetTypeName() => "点击顺序/物体点击顺序检测";
}
