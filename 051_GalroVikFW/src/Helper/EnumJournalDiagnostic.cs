/*
 * Categories that tag diagnostic log output by area, such as SQL connections, ETL runs, diffusion,
 * authentication, memory or performance.
 */
namespace GalroVik.FW.Helper
{
    public enum EnumJournalDiagnostic
    {
        /// <summary>
        /// Values are implicit and sequential from 0, so inserting or reordering members renumbers
        /// every later one, which matters wherever a category is stored as an integer.
        /// </summary>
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
        ActionBase,
        Administrateur,
        ArretTraitementsLongOperation,
        AuditArchivageGlobalDiffusion,
        Authentification,
        Complet,
        Connecteur,
        Css,
        Debug,
        DebugMedium,
        Developpement,
        Diagnostic,
        DiagnosticDeBase,
        DispositionDeDonnees,
        ETLEngine,
        ErreurAvecSonch,
        Information,
        JournalMyMessenger,
        JournalisationDebugExec,
        Memoire,
        MessengerDiffusionLocalClassOneFinalisation,
        MethodeName,
        ObjetPersistantCreation,
        Performance,
        Performances,
        Programmation,
        SQLiteClient,
        SQLiteClient_UserLogin,
        ServiceInterne,
        Traces,
        Warning,
        debugGC,
        /// <summary>
        /// Alias for Default, so both names mean 0.
        /// </summary>
        Aucun = Default
    }
}
