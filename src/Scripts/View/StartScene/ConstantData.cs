/// <summary>
/// An empty static class that declares no members.
/// </summary>
public static class ConstantData
{
}
