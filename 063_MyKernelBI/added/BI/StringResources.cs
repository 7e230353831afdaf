// Hider of 063's literals: the called signatures only. The texts it hides stay unreadable (README, "Hidden strings").
internal static class StringResources
{
    internal static string arw(int cle) => string.Empty;

    internal static string Get(int cle) => string.Empty;

    internal static string GetString(int cle) => string.Empty;
}

// Hider of 063's literals: the called signature only. The texts it hides stay unreadable (README, "Hidden strings").
internal static class StringCatalog
{
    internal static string arw(int cle) => string.Empty;
}
