/*
 * Describes a tab: its name, id, visibility, HTML information text, a grid size in rows and
 * columns, and the list of BlockDTO it contains. Charger resets the tab, reads each scalar, then
 * rebuilds Blocs from the group through BlockDTO.CreerDepuisGroupePersistant. Enregistrer writes
 * the same entries under the same nameof keys. Copy assigns the scalars and copies the blocks into
 * this tab's own list.
 */
namespace VelmeRex.BI.Classe.DTO;

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using BICE = VelmeRex.BI.Constante.Gray.MiseEnForme.BIConstanteOngletGrayDataContract;

/// <summary>
/// Classe de format d'onglet
/// </summary>
[ClasseAutomatized(Cle = "Onglet")]
[DataContract]
public sealed class OngletDTO : ICopyable, IEnregistrable
{
    /// <summary>
    /// The inner braces have no effect. The constructor only runs Initialiser, which replaces the
    /// list created by the Blocs property initialiser.
    /// </summary>
    public OngletDTO()
    {
        {
            Initialiser();
        }
    }

    [ProprieteAutomatized(Cle = "name", ValeurParDefaut = null)]
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [ProprieteAutomatized(Cle = "id", ValeurParDefaut = null)]
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [ProprieteAutomatized(Cle = "isVisible", ValeurParDefaut = false)]
    [DataMember(Name = "isVisible")]
    public bool IsVisible { get; set; }

    [ProprieteAutomatized(Cle = nameof(InformationHTML), ValeurParDefaut = null)]
    [DataMember(Name = "informationHTML")]
    public string InformationHTML { get; set; }

    [ProprieteAutomatized(Cle = "rows", ValeurParDefaut = 0)]
    [DataMember(Name = "rows")]
    public int Rows { get; set; }

    [ProprieteAutomatized(Cle = "columns", ValeurParDefaut = 0)]
    [DataMember(Name = "columns")]
    public int Columns { get; set; }

    /// <summary>
    /// Initialiser and Charger each put a fresh list here, so Blocs is not null after construction
    /// or loading unless a caller assigns null through the public setter.
    /// </summary>
    [ProprieteAutomatized(Cle = "blocks", ValeurParDefaut = "$_ => new BlockDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    [DataMember(Name = "blocks")]
    public List<BlockDTO> Blocs { get; set; } = new();

    /// <inheritdoc />
    public ICopyable CreerInstance()
    {
        return new OngletDTO();
    }

    /// <inheritdoc />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resetting Blocs to an empty list before GetListAndRemove fills it keeps blocks from an
        // earlier load out of the result.
        Initialiser();
        RetourAvecListErreur retourAvecListErreurs = new RetourAvecListErreur();
        Name = groupe.GetProprieteAndRemove(nameof(Name));
        Id = groupe.GetProprieteAndRemove(nameof(Id));
        IsVisible = groupe.GetProprieteAndRemove<bool>(nameof(IsVisible));
        InformationHTML = groupe.GetProprieteAndRemove(nameof(InformationHTML));
        Rows = groupe.GetProprieteAndRemove<int>(nameof(Rows));
        Columns = groupe.GetProprieteAndRemove<int>(nameof(Columns));
        // Only the errors from loading the blocks reach the returned list; the scalar reads add
        // nothing to it.
        retourAvecListErreurs.AddRange(groupe.GetListAndRemove(Blocs, isChargerDepuisGray, args, nameof(Blocs), null, BlockDTO.CreerDepuisGroupePersistant));
        return retourAvecListErreurs;
    }

    /// <inheritdoc />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Unlike the two format DTOs, these calls pass no explicit default value.
        groupe.AjouterValeur(Name, nameof(Name));
        groupe.AjouterValeur(Id, nameof(Id));
        groupe.AjouterValeur(IsVisible, nameof(IsVisible));
        groupe.AjouterValeur(InformationHTML, nameof(InformationHTML));
        groupe.AjouterValeur(Rows, nameof(Rows));
        groupe.AjouterValeur(Columns, nameof(Columns));
        // The blocks are written under nameof(Blocs), the same key Charger reads, so renaming the
        // property changes the stored key.
        groupe.AjouterFromList(args, Blocs, nameof(Blocs));
    }

    /// <inheritdoc />
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not OngletDTO param)
        {
            throw new InterneException("L'élément à copier n'est pas de type : '" + elementACopier.GetType() + "' mais de type : '" + GetType() + "'");
        }

        Name = param.Name;
        Id = param.Id;
        IsVisible = param.IsVisible;
        InformationHTML = param.InformationHTML;
        Rows = param.Rows;
        Columns = param.Columns;
        // The source's blocks are copied into this tab's existing Blocs list with the same
        // copyArgs, rather than the source list being assigned. As a result, the two tabs do not
        // hold the same List object.
        Cloneur.CopyList(Blocs, param.Blocs, copyArgs);
    }

    private void Initialiser()
    {
        Name = null;
        Id = null;
        IsVisible = false;
        InformationHTML = null;
        Rows = 0;
        Columns = 0;
        Blocs = new();
    }

    /// <inheritdoc />
    public string Cle
    {
        get { return BICE.Cle.GroupePersistantCle; }
    }
}
