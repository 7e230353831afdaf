/*
 * Extends a source model with calculated fields and a list of favourite fields, and acts as the
 * field manager for both. Lookups and enumerations combine the model's destination fields with the
 * calculated fields. Favourites are persisted only as identifiers and rebuilt on load by resolving
 * each one, silently dropping identifiers that no longer resolve. Charger resets state through
 * Initialiser, then loads calculated fields before favourites, so favourite identifiers can
 * resolve to calculated fields. Most remaining members forward to the wrapped model or return
 * fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Exception;
using MyBuilder.BI.Global.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe;

[ClasseAutomatized(Cle = "AdditionalModel", HasPostCharger = true, HasPostEnregistrer = true, IsCopyable = false)]
public sealed partial class ComplementModele : IGestionnaireChamp, IGenerateurIdentifiant<IChampBase>, IChampOwner, IIdentifiable, IEnregistrable
{
    private readonly IModeleSource _modele;
    private List<ChampBase> _champsFavoris;
    /// <summary>
    /// Favourite identifiers as read from persistence, before resolution into ChampsFavoris.
    /// </summary>
    private List<string> _idChampsFavoris;
    private MesChampsCalculed _mesChampsCalculed;
    private bool _isCharged;

    #region Constructeurs

    internal ComplementModele(IModeleSource modele)
    {
        // Initialiser only creates the empty favourites list and calculated-field container and
        // clears IsCharged; it does not touch _modele.
        Initialiser();
        _modele = modele;

        if (_idChampsFavoris is not null)
            CreerChampsFavoris(_idChampsFavoris);
    }

    #endregion

    /// <summary>
    /// Renvoie un nom utilisable comme nom de fichier pour le complément modèle.
    /// </summary>
    internal string GetNomFichier()
    {
        // A fully loaded complement always gets this fixed name; otherwise the name comes from the
        // model's identifier with '_' passed as the replacement characters.
        if (IsCharged)
            return "NomFichierComplement";
        return StringHelper.ToNomBonPourFichier(((IIdentifiable)Modele).Identifiant, '_', '_', '_');
    }

    #region Initialisation

    public string Identifiant => null;

    [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public IModeleSource Modele => _modele;

    /// <summary>
    /// Champs favoris.
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, Cle = "FavoriteFields", ValeurParDefaut = "",
        TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<ChampBase> ChampsFavoris
    {
        get => _champsFavoris;
        private set => _champsFavoris = value;
    }

    /// <summary>
    /// Représente les champs calculés du rapport.
    /// </summary>
    [ProprieteAutomatized(Cle = "CalculatedFields", ValeurParDefaut = "$new MesChampsCalculed(this)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public MesChampsCalculed MesChampsCalculed
    {
        get => _mesChampsCalculed;
        private set => _mesChampsCalculed = value;
    }
    
    /// <summary>
    /// Sert à connaitre si le complément modèle a été chargé entièrement avec son modèle.
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsCharged
    {
        internal get => _isCharged;
        set => _isCharged = value;
    }

    #endregion

    #region Privés

    /// <summary>
    /// Each identifier is resolved as a Champ among model destination and calculated fields;
    /// unresolved ones are skipped, and matches are flagged IsFavori. The whole list is replaced,
    /// and a duplicated identifier adds the same field twice.
    /// </summary>
    private void CreerChampsFavoris(IEnumerable<string> idChampsFavoris)
    {
        List<ChampBase> champs = new List<ChampBase>();
        foreach (var champ in idChampsFavoris)
        {
            var find = GetChampDestByIdentifiant<Champ>(champ);
            if (find is not null)
            {
                champs.Add(find);
                find.IsFavori = true;
            }
        }
        ChampsFavoris = champs.ToList();
    }

    /// <summary>
    /// Lazily yields only the calculated fields, for the fallback search in GetByIdentifiant.
    /// </summary>
    private IEnumerable<ChampBase> ListeChampsPrivate
    {
        get
        {
            foreach (var item in MesChampsCalculed.ChampsCalculed)
                yield return item;
        }
    }

    #endregion

    #region Interface 

    /// <summary>
    /// renvoie la liste de tous les champs destination préxistants et des champs calculés
    /// </summary>
    public IEnumerable<ChampBase> GetChampsDestinationEtCalculed()
    {
        // Calculated fields come first here, whereas EnumererChampDest lists the model's fields
        // first.
        return MesChampsCalculed.ChampsCalculed.Concat(_modele.EnumererChampDest<ChampBase>());
    }

    #endregion

    #region IGestionnaireChamp

    public IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase
    {
        return _modele.EnumererChampSource<T>(table);
    }

    public T GetChampByIdentifiant<T>(string id) where T : class, IChampBase
    {
        return GetChampDestByIdentifiant<T>(id);
    }
    
    public T GetChampDestByIdentifiant<T>(string id) where T : class, IChampBase
    {
        // Searches the model's destination fields of type T together with the calculated fields of
        // type T.
        return _modele.EnumererChampDest<T>().Concat(MesChampsCalculed.ChampsCalculed.OfType<T>())
            .GetByIdentifiant(id);
    }

    public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
    {
        return _modele.EnumererChampDest<T>().Concat(MesChampsCalculed.ChampsCalculed.OfType<T>());
    }

    #endregion

    #region Méthodes indirectes

    public bool IsUtiliseDoubleCrochet => false;

    /// <summary>
    /// Double brackets are never used, whatever the field.
    /// </summary>
    public bool IsAjouterDoubleCrochet(IChampBase champ)
    {
        return false;
    }

    public bool IsSourceMultiRequete => _modele.IsSourceMultiRequete;

    public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs)
    {
        return _modele.IsChampsRequetesDifferentes(champs);
    }

    public bool IsAutoriserCalculSQL(EnumTypeExecution execution)
    {
        return _modele.IsAutoriserCalculSQL(execution);
    }

    public string GetConnexionName()
    {
        return _modele.GetConnexionName();
    }

    public string GetModelName()
    {
        return _modele.GetModelName();
    }

    public string GetModelFullName()
    {
        return _modele.GetModelFullName();
    }

    public DateTime? GetETLDate()
    {
        return _modele.GetETLDate();
    }

    public DateTime? GetETLDateOK()
    {
        return _modele.GetETLDateOK();
    }

    public bool IsModeleCharged()
    {
        return false;
    }

    #endregion

    #region Recherche

    /// <summary>
    /// Looks in the model first and falls back to the calculated fields only when the model has no
    /// match; the type argument is not used.
    /// </summary>
    public IChampBase GetByIdentifiant(string id, IChampBase type)
    {
        var champ = _modele.GetChampByIdentifiant<IChampBase>(id);
        if (champ is null)
        {
            champ = ListeChampsPrivate.GetByIdentifiant(id);
        }
        return (IChampBase)champ;
    }

    public string GetPrefixeIdentifiant(IChampBase type)
    {
        // The same prefix is returned for every field type.
        return "ChpCmp";
    }

    #endregion
    #region Lecture dans des chaines de caractères

    #region IEnregistrable

    /// <summary>
    /// Il faut un import spécifique pour la persistance des champs favoris, si un champ n'existe plus lors de l'ouverture de l'object alors l'ouverture de l'object bug. 
    /// </summary>
    private void CreerGroupeFavoris(GroupePersistantDico groupe)
    {
        // Only identifiers are written, under the key "ChampsFavoris", so loading can skip fields
        // that no longer exist.
        groupe.AjouterFromIList(ChampsFavoris.Select(x => x.Identifiant).ToList(), nameof(ChampsFavoris));
    }

    /// <summary>
    /// Import spécifique pour les champs favoris.
    /// </summary>
    /// <param name="groupe">groupe de données importées</param>
    /// <param name="args">arguments utilisés pour l'import</param>
    private RetourAvecListErreur CreerFavoris(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // A fresh list replaces any identifiers kept from an earlier load.
        _idChampsFavoris = new List<string>();

        groupe.FillIListAndRemove(_idChampsFavoris, nameof(ChampsFavoris));

        CreerChampsFavoris(_idChampsFavoris);
        // The model is reloaded in place only when the group has a "Modele" entry, IsCharged is
        // true and the model is the concrete Modele type; otherwise nothing more is loaded.
        if (groupe.GetDonnee("Modele") is not null && IsCharged)
        {
            //import modele source si cpm est completément chargé
            Modele segementMetDb = Modele as Modele;
            if (segementMetDb is not null)
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, segementMetDb, "Modele");
        }

        // Unresolved favourites are not reported; the result is always an empty, error-free list.
        return new RetourAvecListErreur();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Discards any previous calculated fields and favourites and clears IsCharged before
        // loading.
        Initialiser();
        var retour = new RetourAvecListErreur();
        // Must run before CreerFavoris so favourite identifiers pointing at calculated fields can
        // resolve.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MesChampsCalculed, nameof(MesChampsCalculed));
        var retourFavoris = CreerFavoris(groupe, args, isChargerDepuisGray);
        if (!retourFavoris.IsOperationReussie)
        {
            retour.AddRange(retourFavoris);
        }

        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Calculated fields are written, then the favourite identifiers; the model itself is not
        // saved here.
        groupe.AjouterIEnregistrable(args, MesChampsCalculed, false, nameof(MesChampsCalculed));
        CreerGroupeFavoris(groupe);
    }
    #endregion

    private void Initialiser()
    {
        this.ChampsFavoris = new();
        // The container receives this instance as its owner.
        this.MesChampsCalculed = new(this);
        this.IsCharged = false;
    }

    /// <summary>
    /// Matches the key declared in the ClasseAutomatized attribute.
    /// </summary>
    public string Cle => "AdditionalModel";

    #endregion
}
