/*
 * An immutable name and label pair, serialized by DataContractSerializer as Cell with members
 * CellName and CellLabel.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

[DataContract(Name = "Cell", Namespace = "TelbeZa.DataContract")]
public sealed class CelluleDTO
{
    [DataMember(Name = "CellName")]
    private readonly string _nom;

    [DataMember(Name = "CellLabel")]
    private readonly string _libelle;

    public CelluleDTO(string nom, string libelle)
    {
        _nom     = nom;
        _libelle = libelle;
    }

    public string Nom => _nom;

    public string Libelle => _libelle;
}
