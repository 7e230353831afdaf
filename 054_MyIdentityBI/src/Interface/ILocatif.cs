using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.Interface;

/// <summary>
/// Interface de gestion des licences locatifs (FlexNet)
/// </summary>
public interface ILocatif
{
    /// <summary>
    /// récupération de l'id de licence du produit
    /// </summary>
    string ProLicenseId { get; }

    /// <summary>
    /// Doit on cacher des informations et fonctionnalités dans l'interface utilisateurs
    /// </summary>
    bool IsLocatif { get; }

    /// <summary>
    /// Date de fin de la location
    /// </summary>
    DateTime? DateFinLocation { get; set; }

    /// <summary>
    /// Date à laquelle la licence a pu se connecter avec succès à FlexNet
    /// </summary>
    DateTime? DateDerniereConnexionOK { get; set; }

    /// <summary>
    /// Date de début d'utilisation hors connexion
    /// </summary>
    DateTime? DateDebutOffline { get; set; }

    /// <summary>
    /// Code de retour de la dernière validation de licence
    /// </summary>
    EnumErreurLicenceLocatives EtatLicence { get; set; }

    /// <summary>
    /// Message de trace à afficher dans l'IHM pour le client
    /// </summary>
    string ErreurLicence { get; set; }

    /// <summary>
    /// Options supplémentaires
    /// </summary>
    List<EnumOptionExtension> Options { get; set; }
}
