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
}
