using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.Interface;

/// <summary>
/// Licence détenue par l'utilisateur
/// </summary>
public interface IAuthLicencePermissions
{
    /// <summary>
    /// Identifiant de la licence
    /// </summary>
    string IdLicence { get; }

    /// <summary>
    /// Etat de la licence détenue
    /// </summary>
    EnumErreurLicenceLocatives EtatLicence { get; }
    
    ///<summary>
    /// type licence (Manager - Viwer - Embedded etc
    /// </summary>
    EnumLicence Type { get; } 

    /// <summary>
    /// Type L'édition : Free - Embedded - Premium - Starter - Forfait
    /// </summary>
    EnumInside Inside { get; }

    /// <summary>
    /// Clé Edition
    /// </summary>
    string CleEditeurInside { get; }

    /// <summary>
    /// Nom Editeur Inside
    /// </summary>
    string NomEditeurInside { get; }

    /// <summary>
    /// Date d'activation de la licence => Ancienne verion = null
    /// </summary>
    DateTime? DateActivation { get; }

    /// <summary>
    /// Date debut en offline => Ancienne verion = null
    /// </summary>
    DateTime? DateDebutOffline { get; }

    /// <summary>
    /// Licence limitée au Builder : une licence qui n'en dit rien ne l'est pas
    /// </summary>
    bool IsBuilderOnly => false;

    /// <summary>
    /// Droit d'une licence limitée au Builder
    /// </summary>
    EnumPermissionBuilder PermissionBuilder => default;

    /// <summary>
    /// Licence des produits BI : un droit de la gamme (manager, viewer, center, embedded) hors Inside
    /// </summary>
    bool IsForBI => Inside == EnumInside.Non && Type is EnumLicence.Manager or EnumLicence.Viewer or EnumLicence.Center or EnumLicence.Embedded;

    /// <summary>
    /// Licence louée restée active hors ligne : déconnectée depuis moins de 10 jours
    /// </summary>
    bool IsOfflineLocatifActive => this is ILocatif { IsLocatif: true } && EtatLicence == EnumErreurLicenceLocatives.OfflineMoins10Jours;
}
