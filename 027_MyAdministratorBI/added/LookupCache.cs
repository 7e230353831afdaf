/// <summary>
/// The string hider that ImportUtilisateurProjet calls (its table is in no part): its called signature only, so the
/// values it hides (the admin and licence-state values of a project user's CSV row, an argument's name and message)
/// read as empty.
/// </summary>
internal static class LookupCache
{
    internal static string ey(int id) => string.Empty;
}
