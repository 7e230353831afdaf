using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// The element that a user's audit covers: a whole project, or one model of it.
/// </summary>
public sealed partial record AuditUtilisateur
{
    [DataMember(Name = "ProjectId")]
    public string IdentifiantProjet { get; init; }

    [DataMember(Name = "ModelId")]
    public string IdentifiantModele { get; init; }
}
