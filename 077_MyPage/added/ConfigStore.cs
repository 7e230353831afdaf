/// <summary>The part's string hider: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static class ConfigStore
{
    internal static string zt(int id) => string.Empty;

    internal static string GetValue(int id) => string.Empty;
}
