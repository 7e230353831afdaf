/// <summary>The report's string hider for its error titles: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static class TextFormatHelper
{
    internal static string GetString(int id) => string.Empty;
}
