namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Etat de la licence locative
/// </summary>
public enum EnumErreurLicenceLocatives
{
    /// <summary>
    /// Aucune erreur
    /// </summary>
    Reussie,
    /// <summary>
    /// Trop de jours d'utilisation hors connexion
    /// </summary>
    OfflinePlus10Jours,
    /// <summary>
    /// Utilisable hors connexion mais pas assez de jours d'utlisaiton hors connxion et prévenir le client
    /// </summary>
    OfflineMoins10Jours,
    /// <summary>
    /// Licence non valide : délai de location expiré
    /// </summary>
    LocationTermined,
    /// <summary>
    /// moins de 7 jours D'utilisation restant pour la licence
    /// </summary>
    LocationMoins7Jours,
    // kernel-k-bi: named by MyKernel.BI (063) GestionPermissionsByLicences, appended
    Ok,
    OkLocatif,
    OfflineExpiree,
    OfflineTerminee,
    LocationExpire
}
