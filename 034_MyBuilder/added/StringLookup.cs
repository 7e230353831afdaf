/// <summary>The part's string hiders: called signatures only, what they hide stays unreadable (README, Hidden strings).</summary>
internal static class StringLookup
{
    internal static string diy(int id) => string.Empty;
}

/// <summary>The part's second string hider: called signatures only (README, Hidden strings).</summary>
internal static class ResourceStrings
{
    internal static string diy(int id) => string.Empty;

    internal static string GetString(int id) => string.Empty;
}
