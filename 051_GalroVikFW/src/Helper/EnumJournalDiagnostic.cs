namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Default has the value 0, so an unset journal falls to it.
    /// </summary>
    public enum EnumJournalDiagnostic
    {
        Default,
        CallBackEtl,
        CacheIdentityProvider,
        LenteurChargementProjet,
        ConnexionSQL,
        DiffusionOneDrive,
        LancementProgrammations,
        PerformanceProgrammationEtEtl,
        PerformanceDiffusion,
        RequeteurSql,
        IdentityServeur,
        Aucun = Default
    }
}
