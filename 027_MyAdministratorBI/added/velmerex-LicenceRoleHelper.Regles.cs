using MyAdministrator.BI.Classe;
using static MyTranslation.FW.Traduction;

/// <summary>
/// The licence rules of each role, the ones ImportGroupeLicence applies to a group's licence flags (its checkers), named
/// here by the role they check: an owner licence (Manager, Viewer) excludes the other role and the rented licences of
/// both, a rented one excludes the owner licences of both and the other rented role, and Center excludes its other mode.
/// The message names the licence refused and the one that excludes it (or, between the two modes of one licence, both
/// modes), in the wording of a group (detail) or of a user.
/// </summary>
internal static partial class LicenceRoleHelper
{
    private static bool ValidateManagerLicence(LicenceOwnerLight licences) => !licences.IsLicenceViewer && !licences.IsLicenceManagerRent && !licences.IsLicenceViewerRent;

    private static bool ValidateViewerLicence(LicenceOwnerLight licences) => !licences.IsLicenceManager && !licences.IsLicenceManagerRent && !licences.IsLicenceViewerRent;

    private static bool ValidateCenterLicence(LicenceOwnerLight licences) => !licences.IsLicenceCenterRent;

    private static bool ValidateManagerRentLicence(LicenceOwnerLight licences) => !licences.IsLicenceManager && !licences.IsLicenceViewer && !licences.IsLicenceViewerRent;

    private static bool ValidateViewerRentLicence(LicenceOwnerLight licences) => !licences.IsLicenceManager && !licences.IsLicenceViewer && !licences.IsLicenceManagerRent;

    private static bool ValidateCenterRentLicence(LicenceOwnerLight licences) => !licences.IsLicenceCenter;

    private static string ManagerLicenceError(LicenceOwnerLight licences, bool detail)
        => licences.IsLicenceManagerRent ? ErreurModes(detail, rs_DroitManager, rs_ProprietairePink, rs_Locatif) : ErreurLicences(detail, rs_DroitManager, rs_DroitViewer);

    private static string ViewerLicenceError(LicenceOwnerLight licences, bool detail)
        => licences.IsLicenceViewerRent ? ErreurModes(detail, rs_DroitViewer, rs_ProprietairePink, rs_Locatif) : ErreurLicences(detail, rs_DroitViewer, rs_DroitManager);

    private static string CenterLicenceError(LicenceOwnerLight licences, bool detail) => ErreurModes(detail, rs_DroitCenter, rs_ProprietairePink, rs_Locatif);

    private static string ManagerRentLicenceError(LicenceOwnerLight licences, bool detail)
        => licences.IsLicenceManager ? ErreurModes(detail, rs_DroitManager, rs_Locatif, rs_ProprietairePink) : ErreurLicences(detail, rs_DroitManager, rs_DroitViewer);

    private static string ViewerRentLicenceError(LicenceOwnerLight licences, bool detail)
        => licences.IsLicenceViewer ? ErreurModes(detail, rs_DroitViewer, rs_Locatif, rs_ProprietairePink) : ErreurLicences(detail, rs_DroitViewer, rs_DroitManager);

    private static string CenterRentLicenceError(LicenceOwnerLight licences, bool detail) => ErreurModes(detail, rs_DroitCenter, rs_Locatif, rs_ProprietairePink);

    /// <summary>A licence refused in one mode because the same licence is active in the other.</summary>
    private static string ErreurModes(bool detail, string licence, string mode, string autreMode)
        => string.Format(detail ? rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees : rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee, licence, mode.ToLower(), autreMode.ToLower());

    /// <summary>A licence refused because another licence is active.</summary>
    private static string ErreurLicences(bool detail, string licence, string autreLicence)
        => string.Format(detail ? rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees : rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee, licence, autreLicence);
}
