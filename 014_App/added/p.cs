/// <summary>The part's string hider: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static class p
{
    internal static string cf(int id) => string.Empty;
}
