namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// Keys of a report's source in its saved group, as the batch edit (ModificationParLotHelper) writes them.
    /// </summary>
    internal static class GroupePersistantHelper
    {
        internal const string NOM_SERVEUR_SOURCE = "NomServeur";
        internal const string NOM_PROPRIETE_NOM = "Source";
        internal const string NOM_PROPRIETE_DOSSIER = "Dossier";
    }
}
