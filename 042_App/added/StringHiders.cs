/// <summary>
/// Hiders of the data-model editor's literals (exception parameter names, image keys, texts of the
/// connection and field screens): called signature only, each returns an empty string.
/// </summary>
internal static class StringDecoder
{
    public static string GetText(int id) => string.Empty;
}

/// <summary>
/// Hider of the field search tree's literals (its element names and resource paths): called
/// signature only, returns an empty string.
/// </summary>
internal static class StringResolver
{
    public static string GetText(int id) => string.Empty;
}
