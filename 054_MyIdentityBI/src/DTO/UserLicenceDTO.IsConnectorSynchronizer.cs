using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO;

public sealed partial class UserLicenceDTO
{
    /// <summary>
    /// Marque le compte de synchronisation du connecteur (lu par MyIdentity.Server,
    /// UtilisateurLicenceSimple, qui l'écarte de la liste des utilisateurs) ; null vaut faux.
    /// </summary>
    [DataMember(Name = "IsConnectorSynchronizer")]
    public bool? IsConnectorSynchronizer { get; set; }
}
