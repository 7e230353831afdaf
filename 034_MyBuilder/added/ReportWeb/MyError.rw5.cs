/// <summary>The sources messages' hider: called signature only, what it hides stays unreadable (README, Hidden strings).</summary>
internal static class MyError
{
    internal static string rs_FichierProjetSourceInconnue => string.Empty;
}
