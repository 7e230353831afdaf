using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// fichier explorateur
/// </summary>
[ClasseAutomatized(Cle = "FileExplorer")]
public sealed partial class FichierExplorateur : ICopyable, IEnregistrable
{
    /// <summary>
    /// Valeur forcée pour les versions plus anciennes pour lesquels la propriété n'existe pas
    /// </summary>
    [ProprieteAutomatized(Cle = "IsFile", ValeurParDefaut = false)]
    public bool IsFile { get; private set; }

    /// <summary>
    /// Nom du fichier
    /// </summary>
    [ProprieteAutomatized(Cle = "Name")]
    public string Name { get; private set; }

    /// <summary>
    /// Id du fichier
    /// </summary>
    [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = "")]
    public string Id { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="FichierExplorateur"/> class.
    /// </summary>
    public FichierExplorateur() => Init();

    /// <summary>
    /// Initializes a new instance of the <see cref="FichierExplorateur"/> class.
    /// </summary>
    /// <param name="isFile">if set to <c>true</c> [is file].</param>
    /// <param name="name">Name du fichier.</param>
    /// <param name="id">Id du fichier.</param>
    public FichierExplorateur(bool isFile, string name, string id) : this()
    {
        // Runs after the parameterless constructor has applied Init, so these assignments override
        // its defaults.
        IsFile = isFile;
        Name = name;
        Id = id;
    }

    internal void SetId(string id) => Id = id;

    /// <summary>
    /// A null argument gives false; otherwise all three fields must match, with ordinal comparison
    /// for Name and Id.
    /// </summary>
    internal bool IsSameAs(FichierExplorateur f) => f != null && IsFile == f.IsFile && Name == f.Name && Id == f.Id;

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance() => new FichierExplorateur();

    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Init();
        RetourAvecListErreur retour = new();

        // Entries saved before IsFile existed load as false through this default.
        IsFile = groupe.GetProprieteAndRemove("IsFile", defaut: false);
        // Name has no default, unlike IsFile and Id; Init leaves it null before this read.
        Name = groupe.GetProprieteAndRemove("Name");
        // A missing Id loads as an empty string, matching Init and the attribute default.
        Id = groupe.GetProprieteAndRemove("Id", defaut: string.Empty);

        return retour;
    }

    /// <inheritdoc cref="IEnregistrable.Cle"/>
    public string Cle => "FileExplorer";

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Keys must match Charger; Name is written without a default, as in its attribute.
        groupe.AjouterValeur(IsFile, "IsFile", defaut: false);
        groupe.AjouterValeur(Name, "Name");
        groupe.AjouterValeur(Id, "Id", defaut: string.Empty);
    }

    /// <inheritdoc cref="ICopyable.Copy(ICopyable, CopyArgs)"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Any source that is not a FichierExplorateur raises an InterneException.
        FichierExplorateur source = elementACopier as FichierExplorateur ?? throw new InterneException("Impossible de copier le type " + elementACopier.GetType() + " car il n'est pas compatible avec le type " + GetType());

        IsFile = source.IsFile;
        Name = source.Name;
        Id = source.Id;
    }

    /// <summary>
    /// Name resets to null while Id resets to an empty string, matching the load defaults.
    /// </summary>
    private void Init()
    {
        IsFile = false;
        Name = null;
        Id = string.Empty;
    }
}
