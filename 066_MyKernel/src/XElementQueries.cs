/// <summary>
/// Declares an internal static class with no members.
/// </summary>
internal static class XElementQueries
{
}
