/// <summary>
/// Hider of the launcher's literals (the about switch, the application's resource path): called signature only,
/// returns an empty string.
/// </summary>
internal static class StringPool
{
    public static string Get(int id) => string.Empty;
}
