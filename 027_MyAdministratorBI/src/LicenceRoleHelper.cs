using System.Collections.Generic;
using MyAdministrator.BI.Classe;

/// <summary>Helper pour les erreurs de licence par role</summary>
internal static partial class LicenceRoleHelper
{
    /// <summary>Methode pour construire la liste des erreurs de licence</summary>
    /// <param name="utilisateur">possesseur des licences</param>
    /// <param name="detail">option transmise a la construction des erreurs</param>
    /// <returns>les erreurs de licence</returns>
    internal static IEnumerable<string> BuildLicenceErrors(LicenceOwnerLight utilisateur, bool detail)
    {
        // Iterator method: nothing runs until the result is enumerated, and each new enumeration
        // reruns every check. The && short-circuits, so a validation only runs for a flag that is
        // set. The result holds at most six messages, in this fixed order, and is empty when no
        // flag is set or every check passes.
        if (utilisateur.IsLicenceManager && !ValidateManagerLicence(utilisateur))
        {
            yield return ManagerLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceViewer && !ValidateViewerLicence(utilisateur))
        {
            yield return ViewerLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceCenter && !ValidateCenterLicence(utilisateur))
        {
            yield return CenterLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceManagerRent && !ValidateManagerRentLicence(utilisateur))
        {
            yield return ManagerRentLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceViewerRent && !ValidateViewerRentLicence(utilisateur))
        {
            yield return ViewerRentLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceCenterRent && !ValidateCenterRentLicence(utilisateur))
        {
            yield return CenterRentLicenceError(utilisateur, detail);
        }
    }
}
