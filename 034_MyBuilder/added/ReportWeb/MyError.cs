/// <summary>The sources' message hider: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static partial class MyError
{
    internal static string rs_FichierProjetSourceInconnue => string.Empty;
}
