namespace MyBuilder.BI.MyParametrage.Cst
{
    /// <summary>
    /// Clés de persistance des préférences (ModeleRecent's key is the Cle of its ClasseAutomatized attribute).
    /// </summary>
    public static class CstClePersistance
    {
        public const string ModeleRecent = "ModeleRecent";
    }
}
