//节点上的组件（操作）
public interface INodeControllerComponent
{
    /// <summary>
    /// Implementers return their own type name as a string.
    /// </summary>
    string GetTypeName();
}
