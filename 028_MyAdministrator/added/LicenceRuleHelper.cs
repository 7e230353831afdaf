using static MyTranslation.FW.Traduction;

/// <summary>
/// The licence rules of the licence editors: a Manager licence and a Viewer licence exclude each other, Center goes
/// with either. The description names the licence refused and the one that excludes it, in the wording of a directory
/// group (detail) or of a user; it is empty while the licence can be set.
/// </summary>
internal static class LicenceRuleHelper
{
    internal static bool LicenceManager(ILicenceRoles roles) => !roles.IsLicenceViewer;

    internal static string LicenceManager(ILicenceRoles roles, bool detail) => LicenceManager(roles) ? string.Empty : Erreur(detail, rs_DroitManager, rs_DroitViewer);

    internal static bool LicenceViewer(ILicenceRoles roles) => !roles.IsLicenceManager;

    internal static string LicenceViewer(ILicenceRoles roles, bool detail) => LicenceViewer(roles) ? string.Empty : Erreur(detail, rs_DroitViewer, rs_DroitManager);

    internal static bool LicenceCenter(ILicenceRoles roles) => true;

    internal static string LicenceCenter(ILicenceRoles roles, bool detail) => string.Empty;

    private static string Erreur(bool detail, string licence, string autreLicence)
        => string.Format(detail ? rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees : rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee, licence, autreLicence);
}
