using MyKernel.BI.BI.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Data transfert layer pour une feuille Excel.
/// </summary>
[DataContract(Name = "Sheet", Namespace = "TelbeZa.DataContract")]
public sealed class FeuilleDTO : INom
{
    /// <summary>
    /// Serialized names come from the DataMember attributes, so renaming the fields does not change
    /// the contract, while changing these names does.
    /// </summary>
    [DataMember(Name = "SheetName")]
    private readonly string nom;

    [DataMember(Name = "SheetCells")]
    private readonly List<CelluleDTO> cellules;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeuilleDTO"/> class.
    /// </summary>
    /// <param name="nom">Le nom de la feuille.</param>
    public FeuilleDTO(string nom)
    {
        this.nom = nom;
        // The list starts empty and is exposed by reference, so callers fill it through Cellules.
        cellules = [];
    }

    /// <inheritdoc cref="INom.Nom"/>
    public string Nom => nom;

    /// <summary>
    /// Cellules de la feuille.
    /// </summary>
    public List<CelluleDTO> Cellules => cellules;
}
