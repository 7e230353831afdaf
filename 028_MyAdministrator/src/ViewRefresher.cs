/// <summary>
/// Static class with no members, so it holds no state and offers no operations.
/// </summary>
internal static class ViewRefresher
{
}
