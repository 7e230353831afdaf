namespace GalroVik.FW.Helper
{
    /// <summary>
    /// LogError and LogDiagnostics name the two journal files (EnumLogHelper.GetFichierName); the
    /// other values are the kinds of line written to the journal by Journal.EcrireJournal.
    /// </summary>
    public enum EnumLog
    {
        LogError,
        LogDiagnostics,
        Log,
        Erreur,
        Information,
        Verbeux,
        GC,
        Utilisateur,
        JournalUtilisateur
    }
}
