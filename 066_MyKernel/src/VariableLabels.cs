/// <summary>
/// Declares an internal static class that has no members.
/// </summary>
internal static class VariableLabels
{
}
