namespace MyIdentity.BI;

/// <summary>
/// Cacheur de chaînes appelé par le code (EnumServiceHelper) : signature seule, il ne décode rien
/// et rend une chaîne vide ; les sous-domaines des services restent illisibles.
/// </summary>
internal static class StringTable
{
    internal static string zy(int id) => string.Empty;
}
