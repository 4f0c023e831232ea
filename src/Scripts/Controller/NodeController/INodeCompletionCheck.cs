//节点完成条件检测
public interface INodeCompletionCheck
{
    /// <summary>
    /// NodeController completes only when this returns true for every such component on its object.
    /// </summary>
    bool Check();
    string GetTypeName();
}
