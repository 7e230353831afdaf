/*
 * Lazily yields at most one error message for each licence flag set on a LicenceOwnerLight whose
 * paired validation fails. Each flag is tested on its own, so one user can produce zero to six
 * messages, always in the order of the checks below. The detail option is passed unchanged to
 * every message builder.
 */
namespace MyAdministrator.BI.Classe;

using System.Collections.Generic;
using Interface;
using MyEnum;
using MyFile.Data.Data.Interface;
using MyFramework.Framework.Data.Interface;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.Data.Data.Classe;
using MyIdentity.Data.Data.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.BI.Classe;

/// <summary>Classe pour l'importation des groupes</summary>
public sealed partial class ImportGroupeLicence : ImportCsvBase<
                                 StructureGroupeLicence,
                                 GroupeSysteme,
                                 GroupeLicenceImport>,
                             IRepositoryCompte<UtilisateurSysteme>
{
    /// <summary>Methode pour construire la liste des erreurs de licence</summary>
    /// <param name="utilisateur">possesseur des licences</param>
    /// <param name="detail">option transmise a la construction des erreurs</param>
    /// <returns>les erreurs de licence</returns>
    private static IEnumerable<string> BuildLicenceErrors(LicenceOwnerLight utilisateur, bool detail)
    {
        // As this is an iterator, no validator runs until the caller enumerates; the && makes each
        // validator run only when its flag is set.
        if (utilisateur.IsLicenceManager && !ValidateManagerLicence(utilisateur))
        {
            yield return ManagerLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceViewer && !ValidateViewerLicence(utilisateur))
        {
            yield return ViewerLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceCenter && !ValidateCenterRentLicence(utilisateur))
        {
            yield return CenterRentLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceManagerRent && !ValidateManagerOnlyLicence(utilisateur))
        {
            yield return ManagerOnlyLicenceError(utilisateur, detail);
        }
        if (utilisateur.IsLicenceViewerRent && !ValidateViewerOnlyLicence(utilisateur))
        {
            yield return ViewerOnlyLicenceError(utilisateur, detail);
        }
        // Example: if only IsLicenceViewer and IsLicenceCenterRent are set and both validations
        // fail, the caller receives two messages, the viewer one first.
        if (utilisateur.IsLicenceCenterRent && !ValidateCenterLicence(utilisateur))
        {
            yield return CenterLicenceError(utilisateur, detail);
        }
    }
}
