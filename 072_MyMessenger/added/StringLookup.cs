/// <summary>The part's string hider: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static class StringLookup
{
    internal static string jl(int id) => string.Empty;
    internal static string Get(int id) => string.Empty;
}
