/*
 * Stores a user's permissions as one text value per right and checks them on read; holds that
 * user's model, field and programmable permission lists, attributes and a filter; and saves, loads
 * and copies all of it. Each pair of GetIsAutoriseX and SetIsAutoriseX methods goes through
 * VerrouHelperV5: the setter stores the CrypterVerrou text of the lowercased value plus
 * str.verrou1 plus the right's key, and the getter decrypts it in GetAutorisationBool. Charger
 * reads those texts as stored, then ChargerGroupes fills the lists. Enregistrer writes them back,
 * then EnregistrerGroupes saves the lists. When saving, the lists can be filtered by the level set
 * through SetNiveauAEnregistrer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Classe.MyGestionException;
using MyException.FW.Classe.MyGestionException.Enumeration;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI.Concret.SharedFileBI.Objet;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Concret.Global;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyTranslation.FW;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


namespace MyKernel.BI.Securite.Classe;



[ClasseAutomatized(HasPostCharger = true, HasPostEnregistrer = true, InitialiserAuCharger = false)]
public abstract partial class UtilisateurBase : IEnregistrable, IIdentifiableModifiable, ICopyable
{
    /// <summary>
    /// Every other constructor chains here. Initialiser is virtual, so an override in a derived
    /// class runs before that derived constructor's own body.
    /// </summary>
    protected UtilisateurBase() => Initialiser();

    /// <summary>
    /// Builds a user that is not tied to a gray user. The identifier generators must be stored
    /// before GenererEtModifierId runs, because that call is given
    /// _GenerateurIdentifiantUtilisateur.
    /// </summary>
    protected UtilisateurBase(IFournisseurModele generateurIdentifiantModele, IGenerateurIdentifiant<UtilisateurBase> generateurIdentifiantUtilisateur) : this()
    {
        _GenerateurIdentifiantModele = generateurIdentifiantModele;
        _GenerateurIdentifiantUtilisateur = generateurIdentifiantUtilisateur;
        // This call passes true and an empty name. The gray constructor passes false and the gray
        // user's Nom.
        GenerateurIdentifiant.GenererEtModifierId(_GenerateurIdentifiantUtilisateur, this, true, string.Empty, true);
        // Initialiser has already built this list, so this line only gives the user a second empty
        // list.
        Autorisations = new List<Autorisation<Modele>>();
        _IsGray = false;
    }

    /// <summary>
    /// Builds a user tied to utilisateurGray. Its identifier is generated from utilisateurGray.Nom,
    /// so utilisateurGray must not be null.
    /// </summary>
    protected UtilisateurBase(UtilisateurGrayBase utilisateurGray, IFournisseurModele generateurIdentifiantModele, IGenerateurIdentifiant<UtilisateurBase> generateurIdentifiantUtilisateur) : this()
    {
        _UtilisateurGray = utilisateurGray;
        _GenerateurIdentifiantModele = generateurIdentifiantModele;
        _GenerateurIdentifiantUtilisateur = generateurIdentifiantUtilisateur;
        GenerateurIdentifiant.GenererEtModifierId(_GenerateurIdentifiantUtilisateur, this, false, utilisateurGray.Nom, true);
        _IsGray = true;
    }

    /// <summary>
    /// Runs the three migrations in a fixed order: model rights first, then field rights, then
    /// filter rights.
    /// </summary>
    internal void AdapterSecuriteParDefaut()
    {
        MigrerAutorisationModele();
        MigrerAutorisationsChamps();
        MigrerAutorisationsFiltres();
    }

    #region Identifiable

    /// <summary>
    /// Propriété de l'identifiant
    /// </summary>
    public string Identifiant => IsAD ? Sid : _Identifiant;

    #endregion Identifiable

    #region AD

    /// <summary>
    /// Est-ce un utilisateur AD
    /// </summary>
    public bool IsAD => !string.IsNullOrEmpty(Sid);

    /// <summary>
    /// Propriété du SID de l'utilisateur AD
    /// </summary>
    [ProprieteAutomatized(Cle = "Sid", ValeurParDefaut = "")]
    public string Sid
    {
        // An empty or null Sid makes IsAD false, and then Identifiant returns the internal
        // _Identifiant instead of the Sid.
        get => _Sid;
        set => _Sid = value;
    }

    #endregion AD

    #region Autorisation

    /// <summary>
    /// Permet de récupérer le boolean issu de _IsAutoriseGlobalLire
    /// </summary>
    internal bool? GetIsAutoriseGlobalLire() => GetAutorisationBool(AutorisationGlobalLire, _IsAutoriseGlobalLire);

    /// <summary>
    /// Permet d'enregistrer un bool dans _IsAutoriseGlobalLire
    /// </summary>
    internal void SetIsAutoriseGlobalLire(bool? autorisation)
    {
        // The current value is read through the getter, so for an admin Utilisateur it is always
        // true. Asking such a user for true is then a no-op and the stored text stays untouched.
        var isAutoriseGlobalLire = GetIsAutoriseGlobalLire();
        if (autorisation == isAutoriseGlobalLire) return;
        // Null clears the right, and the getter then returns null (unset). Otherwise the value is
        // stored as, for example, "True"+str.verrou1+key. Lowercasing makes it start with "true"
        // or "false", which is what GetAutorisationBool parses.
        _IsAutoriseGlobalLire = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationGlobalLire).ToLower());
    }

    /// <summary>
    /// Permet de récupérer le boolean issu de _IsAutoriseGlobalModifier
    /// </summary>
    internal bool? GetIsAutoriseGlobalModifier() => GetAutorisationBool(AutorisationGlobalModifier, _IsAutoriseGlobalModifier);
    /// <summary>
    /// Permet d'enregistrer un bool dans _IsAutoriseGlobalModifier
    /// </summary>
    internal void SetIsAutoriseGlobalModifier(bool? autorisation)
    {
        // The read, compare and write steps are the same as in SetIsAutoriseGlobalLire, but use
        // the AutorisationGlobalModifier key.
        var isAutoriseGlobalModifier = GetIsAutoriseGlobalModifier();
        if (autorisation == isAutoriseGlobalModifier) return;
        _IsAutoriseGlobalModifier = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationGlobalModifier).ToLower());
    }

    /// <summary>
    /// Permet de récupérer le boolean issu de _IsAutoriseGlobalAdmin
    /// </summary>
    internal bool? GetIsAutoriseGlobalAdmin() => GetAutorisationBool(AutorisationGlobalAdmin, _IsAutoriseGlobalAdmin);

    /// <summary>
    /// Permet d'enregistrer un bool dans _IsAutoriseGlobalAdmin
    /// </summary>
    internal void SetIsAutoriseGlobalAdmin(bool? autorisation)
    {
        // This uses the AutorisationGlobalAdmin key, so this text cannot be read back through
        // another right's getter, because the getter checks for its own key.
        var isAutoriseGlobalAdmin = GetIsAutoriseGlobalAdmin();
        if (autorisation == isAutoriseGlobalAdmin) return;
        _IsAutoriseGlobalAdmin = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationGlobalAdmin).ToLower());
    }

    /// <summary>
    /// Reads the per-user admin right. For an Utilisateur with IsUtilisateurAdmin set, it returns
    /// true without looking at _IsAutoriseAdmin.
    /// </summary>
    internal bool? GetIsAutoriseAdmin() => GetAutorisationBool(AutorisationAdmin, _IsAutoriseAdmin);

    /// <summary>
    /// Setting the same value that is already stored changes nothing, so no new text is produced
    /// for it.
    /// </summary>
    internal void SetIsAutoriseAdmin(bool? autorisation)
    {
        var isAutoriseAdmin = GetIsAutoriseAdmin();
        if (autorisation == isAutoriseAdmin) return;
        _IsAutoriseAdmin = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationAdmin).ToLower());
    }

    /// <summary>
    /// Each remaining get/set pair uses the same scheme, and only the key constant and the backing
    /// field differ. A new right needs its own field, its own key, and its own lines in Charger,
    /// Enregistrer, Copy and Initialiser.
    /// </summary>
    internal bool? GetIsAutoriseCreer() => GetAutorisationBool(AutorisationCreer, _IsAutoriseCreer);
    internal void SetIsAutoriseCreer(bool? autorisation)
    {
        var isAutoriseModeleCreer = GetIsAutoriseCreer();
        if (autorisation == isAutoriseModeleCreer) return;
        _IsAutoriseCreer = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationCreer).ToLower());
    }

    /// <summary>
    /// Reads the read right from _IsAutoriseLire. Null means the user has no stored value for this
    /// right.
    /// </summary>
    internal bool? GetIsAutoriseLire() => GetAutorisationBool(AutorisationLire, _IsAutoriseLire);
    internal void SetIsAutoriseLire(bool? autorisation)
    {
        var isAutoriseModeleLire = GetIsAutoriseLire();
        if (autorisation == isAutoriseModeleLire) return;
        _IsAutoriseLire = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationLire).ToLower());
    }

    /// <summary>
    /// Reads the modify right from _IsAutoriseModifier.
    /// </summary>
    internal bool? GetIsAutoriseModifier() => GetAutorisationBool(AutorisationModifier, _IsAutoriseModifier);
    internal void SetIsAutoriseModifier(bool? autorisation)
    {
        var isAutoriseModeleModifier = GetIsAutoriseModifier();
        if (autorisation == isAutoriseModeleModifier) return;
        _IsAutoriseModifier = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationModifier).ToLower());
    }

    /// <summary>
    /// Reads the export right from _IsAutoriseExporter.
    /// </summary>
    internal bool? GetIsAutoriseExporter() => GetAutorisationBool(AutorisationExporter, _IsAutoriseExporter);
    internal void SetIsAutoriseExporter(bool? autorisation)
    {
        var isAutoriseExporter = GetIsAutoriseExporter();
        if (autorisation == isAutoriseExporter) return;
        _IsAutoriseExporter = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationExporter).ToLower());
    }

    /// <summary>
    /// Reads the delete right from _IsAutoriseSupprimer.
    /// </summary>
    internal bool? GetIsAutoriseSupprimer() => GetAutorisationBool(AutorisationSupprimer, _IsAutoriseSupprimer);
    internal void SetIsAutoriseSupprimer(bool? autorisation)
    {
        var isAutoriseModeleSupprimer = GetIsAutoriseSupprimer();
        if (autorisation == isAutoriseModeleSupprimer) return;
        _IsAutoriseSupprimer = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationSupprimer).ToLower());
    }

    /// <summary>
    /// Reads the copy right from _IsAutoriseCopier.
    /// </summary>
    internal bool? GetIsAutoriseCopier() => GetAutorisationBool(AutorisationCopier, _IsAutoriseCopier);
    internal void SetIsAutoriseCopier(bool? autorisation)
    {
        var isAutoriseModeleCopier = GetIsAutoriseCopier();
        if (autorisation == isAutoriseModeleCopier) return;
        _IsAutoriseCopier = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationCopier).ToLower());
    }

    /// <summary>
    /// Reads the import right from _IsAutoriseImporter.
    /// </summary>
    internal bool? GetIsAutoriseImporter() => GetAutorisationBool(AutorisationImporter, _IsAutoriseImporter);
    internal void SetIsAutoriseImporter(bool? autorisation)
    {
        var isAutoriseImporter = GetIsAutoriseImporter();
        if (autorisation == isAutoriseImporter) return;
        _IsAutoriseImporter = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationImporter).ToLower());
    }

    /// <summary>
    /// Reads the schedule right from _IsAutorisePlanifier.
    /// </summary>
    internal bool? GetIsAutorisePlanifier() => GetAutorisationBool(AutorisationPlanifier, _IsAutorisePlanifier);
    internal void SetIsAutorisePlanifier(bool? autorisation)
    {
        var isAutorisePlanifier = GetIsAutorisePlanifier();
        if (autorisation == isAutorisePlanifier) return;
        _IsAutorisePlanifier = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationPlanifier).ToLower());
    }

    /// <summary>
    /// Reads the share right from _IsAutorisePartager.
    /// </summary>
    internal bool? GetIsAutorisePartager() => GetAutorisationBool(AutorisationPartager, _IsAutorisePartager);
    internal void SetIsAutorisePartager(bool? autorisation)
    {
        var isAutorisePartager = GetIsAutorisePartager();
        if (autorisation == isAutorisePartager) return;
        _IsAutorisePartager = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationPartager).ToLower());
    }

    /// <summary>
    /// Reads the view-log right from _IsAutoriseVoirLog.
    /// </summary>
    internal bool? GetIsAutoriseVoirLog() => GetAutorisationBool(AutorisationVoirLog, _IsAutoriseVoirLog);
    internal void SetIsAutoriseVoirLog(bool? autorisation)
    {
        var isAutoriseModeleVoirLog = GetIsAutoriseVoirLog();
        if (autorisation == isAutoriseModeleVoirLog) return;
        _IsAutoriseVoirLog = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationVoirLog).ToLower());
    }

    /// <summary>
    /// Reads the publish right from _IsAutorisePublier.
    /// </summary>
    internal bool? GetIsAutorisePublier() => GetAutorisationBool(AutorisationPublier, _IsAutorisePublier);
    internal void SetIsAutorisePublier(bool? autorisation)
    {
        var isAutorisePublier = GetIsAutorisePublier();
        if (autorisation == isAutorisePublier) return;
        _IsAutorisePublier = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationPublier).ToLower());
    }

    /// <summary>
    /// Reads the execute right from _IsAutoriseExecuter. The local variable name in the setter
    /// below comes from another right, but the field and key used are the execute ones.
    /// </summary>
    internal bool? GetIsAutoriseExecuter() => GetAutorisationBool(AutorisationExecuter, _IsAutoriseExecuter);
    internal void SetIsAutoriseExecuter(bool? autorisation)
    {
        var isAutoriseModeleCreer = GetIsAutoriseExecuter();
        if (autorisation == isAutoriseModeleCreer) return;
        _IsAutoriseExecuter = autorisation == null ? null : VerrouHelperV5.CrypterVerrou(string.Concat(autorisation.ToString(), str.verrou1, AutorisationExecuter).ToLower());
    }

    #endregion Autorisation

    /// <summary>
    /// Permet de connaître l'état des ressources gray ou pas
    /// </summary>
    [CompareIgnore]
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsChargedFromLdap { get; protected set; }

    #region Autorisations

    /// <summary>
    /// Les autorisations sur les modèles
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, Cle = "Authorizations", ValeurParDefaut = "$_ => new Autorisation<Modele>(_GenerateurIdentifiantModele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Autorisation<Modele>> Autorisations { get; private set; }

    /// <summary>
    /// Les autorisations sur les champs des objets
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsField", ValeurParDefaut = "$_ => new AutorisationModeleChamp(_GenerateurIdentifiantModele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<AutorisationModeleChamp> AutorisationsChamp { get; private set; }

    /// <summary>
    /// Les autorisations sur les programmables avec histoire d'héritage vers les niveaux AVANT ou DERRIERE de la figure ci-dessous
    /// </summary>
    /// /// <example>
    /// |------------------------------------------------------|
    /// |          Kpi                                         |
    /// |  |------------------------------------------------|  |
    /// |  |          Centre                                |  |
    /// |  |  |------------------------------------------|  |  |
    /// |  |  |          Enseigne                        |  |  |
    /// |  |  |  |------------------------------------|  |  |  |
    /// |  |  |  |          Magasin                   |  |  |  |
    /// |  |  |  |  |-----------------------------|   |  |  |  |
    /// |  |  |  |  |          Zone               |   |  |  |  |
    /// |  |  |  |  |                             |   |  |  |  |
    /// |  |  |  |  |      |-------------------|  |   |  |  |  |
    /// |  |  |  |  |      |                   | la   |  |  |  |
    /// |  |  |  |  |      |      Espace       | else |  |  |  |
    /// |  |  |  |  |      |                   |   |  |  |  |  |
    /// |  |  |  |  |      |-------------------|  |   |  |  |  |
    /// |  |  |  |  |                             |   |  |  |  |
    /// |  |  |  |  |-----------------------------|   |  |  |  |
    /// |  |  |  |                                    |  |  |  |
    /// |  |  |  |------------------------------------|  |  |  |
    /// |  |  |                                          |  |  |
    /// |  |  |------------------------------------------|  |  |
    /// |  |                                                |  |
    /// |  |------------------------------------------------|  |
    /// |                                                      |
    /// |------------------------------------------------------|
    /// </example>
    [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsEtl", ValeurParDefaut = "$_ => new AutorisationProgrammable()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<AutorisationProgrammable> AutorisationsEtl { get; private set; }
    /// <summary>
    /// Les autorisations sur les programmables avec histoire d'héritage vers les niveaux AVANT ou DERRIERE de la figure ci-dessous
    /// </summary>
    /// /// <example>
    /// |------------------------------------------------------|
    /// |          Kpi                                         |
    /// |  |------------------------------------------------|  |
    /// |  |          Centre                                |  |
    /// |  |  |------------------------------------------|  |  |
    /// |  |  |          Enseigne                        |  |  |
    /// |  |  |  |------------------------------------|  |  |  |
    /// |  |  |  |          Magasin                   |  |  |  |
    /// |  |  |  |  |-----------------------------|   |  |  |  |
    /// |  |  |  |  |          Zone               |   |  |  |  |
    /// |  |  |  |  |                             |   |  |  |  |
    /// |  |  |  |  |      |-------------------|  |   |  |  |  |
    /// |  |  |  |  |      |                   | la   |  |  |  |
    /// |  |  |  |  |      |      Espace       | else |  |  |  |
    /// |  |  |  |  |      |                   |   |  |  |  |  |
    /// |  |  |  |  |      |-------------------|  |   |  |  |  |
    /// |  |  |  |  |                             |   |  |  |  |
    /// |  |  |  |  |-----------------------------|   |  |  |  |
    /// |  |  |  |                                    |  |  |  |
    /// |  |  |  |------------------------------------|  |  |  |
    /// |  |  |                                          |  |  |
    /// |  |  |------------------------------------------|  |  |
    /// |  |                                                |  |
    /// |  |------------------------------------------------|  |
    /// |                                                      |
    /// |------------------------------------------------------|
    /// </example>
    [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsDistributions", ValeurParDefaut = "$_ => new AutorisationProgrammable()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<AutorisationProgrammable> AutorisationsDiffusions { get; private set; }

    #endregion Autorisations

    /// <summary>
    /// Les attributs
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ListeAttributsValeurs()$")]
    public ListeAttributsValeurs Attributs { get; protected set; }

    #region Heritage

    /// <summary>
    /// Read by the IsEnregistrerChargerSelonNiveauHeritage predicates while saving. It must
    /// therefore be set through SetNiveauAEnregistrer before Enregistrer is called with args that
    /// ask for level filtering.
    /// </summary>
    public int NiveauHeritageAEnregistrer { get; private set; }

    /// <summary>
    /// Enregistre sur ce composant le niveau d'héritage actuel (si niveau -1 alors il s'agit d'un objet parent
    /// </summary>
    private void SetNiveauHeritage(int niveau) => NiveauHeritageAEnregistrer = niveau;

    /// <summary>
    /// Permet de définir le niveau actuel
    /// </summary>
    public void SetNiveauAEnregistrer(int niveau) => SetNiveauHeritage(niveau);

    /// <summary>
    /// Permet de récupérer l'autorisation en boolean
    /// </summary>
    private bool? GetAutorisationBool(string cleOrigine, string cleEncrypter)
    {
        // An admin Utilisateur short-circuits every right to true, even when nothing is stored.
        // Other users get null when no text is stored.
        if (this is Utilisateur { IsUtilisateurAdmin: true }) return true;
        if (string.IsNullOrEmpty(cleEncrypter)) return null;
        // The decrypted text must name this user (its cleaned GetNom) or contain the cleaned
        // str.verrou1 marker. Without either, the right is refused (false) instead of treated as
        // unset.
        var cleDecrypter = VerrouHelperV5.DecrypterVerrou(cleEncrypter);
        if (!cleDecrypter.Contains(GetNom().NettoyerNom(), StringComparison.OrdinalIgnoreCase)
            && !cleDecrypter.Contains(str.verrou1.NettoyerNom(), StringComparison.OrdinalIgnoreCase))
            return false;
        // The text must also contain this getter's own key. This keeps a text copied from another
        // right's field from granting this right.
        if (!cleDecrypter.Contains(cleOrigine, StringComparison.OrdinalIgnoreCase)) return false;
        // The value is parsed from the first four characters. "true..." parses to true. "false..."
        // gives "fals", which does not parse, so every path that is not true ends in false.
        if (bool.TryParse(cleDecrypter.Substring(0, 4), out var isAuth) && isAuth) return true;
        return false;
    }

    #endregion Heritage

    /// <summary>
    /// Permet de gérer les filtres du where d'un contrôleur
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet,
        ValeurParDefaut = "$new FiltreGroupe(Guid.NewGuid().ToString(), null) { Operateur = EnumOperateurLogique.And }$")]
    public FiltreGroupe FiltreWhere { get; set; }

    /// <summary>
    /// Set only by the constructors: true when the user was built from a UtilisateurGrayBase, false
    /// otherwise. Copy does not change it.
    /// </summary>
    public bool IsGray => _IsGray;

    /// <summary>
    /// The order matters: every entry is first given the generator to finish loading, and only then
    /// are entries whose IsLoaded is false removed. Removing them first would drop entries that
    /// could still have finished.
    /// </summary>
    public void FinirChargementAutorisationsEtlEtSupprimerSiElementDisparu(IGenerateurIdentifiant<IProgrammable> generateur)
    {
        foreach (var autorisationEtl in AutorisationsEtl)
        {
            autorisationEtl.FinirChargement(generateur);
        }
        // RemoveAll runs after the loop, so the list is never changed while the foreach is walking
        // it.
        AutorisationsEtl.RemoveAll(_ => !_.IsLoaded());
    }

    /// <summary>
    /// This is the same finish-then-prune pass as for AutorisationsEtl, applied to the diffusion
    /// rights.
    /// </summary>
    public void FinirChargementAutorisationsDiffusionsEtSupprimerSiElementDisparu(IGenerateurIdentifiant<IProgrammable> generateur)
    {
        foreach (var autorisationDistribution in AutorisationsDiffusions)
        {
            autorisationDistribution.FinirChargement(generateur);
        }
        AutorisationsDiffusions.RemoveAll(_ => !_.IsLoaded());
    }

    #region Modifiable

    /// <summary>
    /// Writes only _Identifiant. For an AD user, Identifiant keeps returning Sid, so this new value
    /// is not visible through that property.
    /// </summary>
    void IIdentifiableModifiable.SetIdentifiant(string nouvelIdentifiant) => _Identifiant = nouvelIdentifiant;

    #endregion

    #region Enregistrement et Chargement

    /// <summary>
    /// When args ask for level filtering, only entries whose Heritage matches
    /// NiveauHeritageAEnregistrer are kept. For example, 3 entries of which 1 matches give a list
    /// group sized 1 holding one dictionary group.
    /// </summary>
    private void EnregistrerContrat<T>(IEnumerable<AutorisationBase<T>> elementsAEnregistrer, string nomContrat, string nomGroupe, GroupePersistantDico groupeParent, EnumEnregistrerArgs args)
    {
        var elements = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? elementsAEnregistrer.Where(IsEnregistrerChargerSelonNiveauHeritage).ToList() : elementsAEnregistrer.ToList();
        // With no entries to save, no list group is added at all. The loader then finds no group
        // under nomContrat and leaves the list empty.
        if (elements.Count > 0)
        {
            GroupePersistantList groupeList = new GroupePersistantList(nomContrat, elements.Count);
            groupeParent.Add(groupeList);
            foreach (var element in elements)
            {
                // Each entry gets its own dictionary group named nomGroupe inside the list, and
                // the entry writes its own data into it.
                GroupePersistantDico groupeDico = groupeList.AjouterGroupe(nomGroupe);
                element.Enregistrer(groupeDico, args);
            }
        }
    }

    /// <summary>
    /// Permet de charger les groupes de l'utilisateur
    /// </summary>
    private RetourAvecListErreur ChargerGroupes(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Generates an identifier when Charger found none, so a user loaded from a group without
        // one still ends up with an identifier.
        if (string.IsNullOrEmpty(_Identifiant))
        {
            GenerateurIdentifiant.GenererEtModifierId(_GenerateurIdentifiantUtilisateur, this, true, string.Empty, true);
        }
        // Guarantees a filter group exists before FiltreGroupeFactory is given the current
        // FiltreWhere to load into.
        FiltreWhere ??= new FiltreGroupe();
        // The key read depends on isChargerDepuisGray: str.FiltreWhere when true,
        // str.FiltreWhereGray when false. EnregistrerGroupes writes only under
        // str.FiltreWhereGray. GetGroupeListAndRemove also takes the group out, so it is not read
        // twice.
        IGroupePersistance? groupeWhere = ((IGroupePersistance)groupe).GetGroupeListAndRemove(isChargerDepuisGray ? str.FiltreWhere : str.FiltreWhereGray);
        if (groupeWhere != null) FiltreWhere = Filtre.FiltreGroupeFactory(FiltreWhere, (IEnumerable<DonneePersistanteBase>)groupeWhere, _GenerateurIdentifiantModele, args, isChargerDepuisGray);
        // Attributes are merged into the existing Attributs, not replaced. A value is skipped when
        // the attribute already has one with the same Valeur and Heritage. For example, existing
        // {A,1} plus loaded {A,1},{B,1} adds only {B,1}.
        if (groupe.GetGroupeListAndRemove(str.Attributs) is GroupePersistantList groupeListAttributs && groupeListAttributs.Any())
        {
            foreach (var groupeDicoAttribut in groupeListAttributs.OfType<GroupePersistantDico>())
            {
                // Each attribute dictionary must contain str.NomValeur and a str.ValeurList list.
                // The null-forgiving operators mean a missing entry is not handled here.
                var attribut = new Attribut(groupeDicoAttribut.GetProprieteAndRemove(str.NomValeur)!);
                var valeurs = groupeDicoAttribut.GetGroupeListAndRemove(str.ValeurList)!.OfType<ProprieteString>().Select(_ => new ValeurAttribut(_.Valeur, _.Heritage)).ToList();
                // The extension info is loaded only when present, matching EnregistrerGroupes,
                // which writes it only for locked extensions.
                if (groupeDicoAttribut.Contains(str.InfoExtension)) groupeDicoAttribut.ChargerIEnregistrable(false, args, attribut.InfoExtension, str.InfoExtension);
                if (Attributs.ContainsKey(attribut))
                {
                    foreach (var valeur in valeurs.Where(valeur => !Attributs[attribut].Any(_ => _.Valeur == valeur.Valeur && _.Heritage == valeur.Heritage))) Attributs[attribut].Add(valeur);
                }
                else Attributs.Add(attribut, valeurs);
            }
        }
        if (groupe.GetGroupeListAndRemove(str.Autorisation) is GroupePersistantList groupeListAutorisations)
        {
            foreach (var groupeDico in groupeListAutorisations.OfType<GroupePersistantDico>())
            {
                var autorisation = new Autorisation<Modele>(_GenerateurIdentifiantModele);
                // A model right is kept only if its own Charger succeeded and it resolved the
                // element it applies to. Failed entries are dropped without adding any error to
                // the returned result.
                if (autorisation.Charger(groupeDico, args, isChargerDepuisGray).IsOperationReussie && autorisation.ElementAutorised != null) Autorisations.Add(autorisation);
            }
        }

        if (groupe.GetGroupeListAndRemove(str.AutorisationField) is GroupePersistantList groupeListAutorisationsChamps)
        {
            foreach (var groupeDico in groupeListAutorisationsChamps.OfType<GroupePersistantDico>())
            {
                var autorisation = new AutorisationModeleChamp((_GenerateurIdentifiantModele));
                // Field rights follow the same rule: entries that fail to load or have no resolved
                // element are not added.
                if (autorisation.Charger(groupeDico, args, isChargerDepuisGray).IsOperationReussie && autorisation.ElementAutorised != null) AutorisationsChamp.Add(autorisation);
            }
        }

        if (groupe.GetGroupeListAndRemove(str.AutorisationEtl) is GroupePersistantList etlAutorisation)
        {
            foreach (var groupeDico in etlAutorisation.OfType<GroupePersistantDico>())
            {
                var autorisation = new AutorisationProgrammable();
                // Programmable rights have no ElementAutorised check here. IsLoaded decides, and
                // FinirChargement... can prune them again later.
                if (autorisation.Charger(groupeDico, args, isChargerDepuisGray).IsOperationReussie && autorisation.IsLoaded()) AutorisationsEtl.Add(autorisation);
            }
        }
        if (groupe.GetGroupeListAndRemove(str.AutorisationDistribution) is GroupePersistantList distributionAutorisation)
        {
            foreach (var groupeDico in distributionAutorisation.OfType<GroupePersistantDico>())
            {
                var autorisation = new AutorisationProgrammable();
                // Diffusion rights are kept under the same rule as the ETL rights, using their own
                // list.
                if (autorisation.Charger(groupeDico, args, isChargerDepuisGray).IsOperationReussie && autorisation.IsLoaded()) AutorisationsDiffusions.Add(autorisation);
            }
        }

        // La méthode originale chargé tout les auth champs meme si l'utilisateur vient des grays ce qui fait que de temps en temps il peut les charger
        // Donc on supprime ceux qui sont inactifs apres le IEnregistrable.Charger de l'utilisateur de façon a ce que le default soit par groupe et pas par utilisateur
        foreach (var autoChamp in AutorisationsChamp.Where(_ => _.ElementAutorised == null).ToList())
        {
            // Removal works on a ToList snapshot, because removing from AutorisationsChamp while
            // enumerating it directly would throw. This also removes entries that were in the list
            // before this call.
            AutorisationsChamp.Remove(autoChamp);
        }
        // Same cleanup for model rights: any entry without a resolved element, old or new, leaves
        // the list.
        Autorisations.RemoveAll(_ => _.ElementAutorised == null);
        return new RetourAvecListErreur();
    }

    /// <summary>
    /// Saving order: the four right lists, then the filter, then the attributes. ETL and diffusion
    /// rights share the group name str.AuthorizationMTL but are kept apart by their list names.
    /// </summary>
    private void EnregistrerGroupes(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        EnregistrerContrat(Autorisations, str.Autorisation, str.Authorization, groupe, args);
        EnregistrerContrat(AutorisationsChamp, str.AutorisationField, str.AuthorizationField, groupe, args);
        EnregistrerContrat(AutorisationsEtl, str.AutorisationEtl, str.AuthorizationMTL, groupe, args);
        EnregistrerContrat(AutorisationsDiffusions, str.AutorisationDistribution, str.AuthorizationMTL, groupe, args);

        if (FiltreWhere != null)
        {
            // The filter tree is flattened by Enumerer and then filtered by level. Filtre entries
            // are cleaned before saving, which changes the live filter objects and not copies.
            List<FiltreBase> filtres = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? FiltreWhere.Enumerer().Where(IsEnregistrerChargerSelonNiveauHeritage).ToList() : FiltreWhere.Enumerer().ToList();
            filtres.OfType<Filtre>().ForEach(_ => _.NettoyerFiltreForEnregistrement());
            GroupePersistantList groupeWhereList = new GroupePersistantList(str.FiltreWhereGray, filtres.Count);
            // The filter list is only added when it holds at least one filter. An empty
            // FiltreWhere leaves no filter key in the saved group.
            if (filtres.Count > 0) groupe.Add(groupeWhereList);
            foreach (var filtre in filtres)
            {
                GroupePersistantDico groupeWhereDico = groupeWhereList.AjouterGroupe(str.FiltreWhereGray);
                filtre.Enregistrer(groupeWhereDico, args);
            }
        }

        // With level filtering, an attribute is kept when at least one of its values matches the
        // level. Its values are then filtered again below.
        List<KeyValuePair<Attribut, List<ValeurAttribut>>> attributs = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? Attributs.Where(IsEnregistrerChargerSelonNiveauHeritage).ToList() : Attributs.ToList();
        if (attributs.Count > 0)
        {
            // The list is sized with every kept attribute, including the
            // MefConstantes.KEY_VALEURUSER one that the loop then skips.
            GroupePersistantList groupeAttributsList = new GroupePersistantList(str.Attributs, attributs.Count);
            groupe.Add(groupeAttributsList);
            foreach (var attribut in attributs.Where(_ => _.Key.Nom != MefConstantes.KEY_VALEURUSER))
            {
                GroupePersistantDico groupeAttributsDico = new GroupePersistantDico(str.AttributsValeurs);
                // Extension info is written only when it is locked. ChargerGroupes reads it only
                // if the str.InfoExtension entry exists.
                if (attribut.Key.InfoExtension.IsVerrouilled)
                {
                    var groupeAttributExtension = new GroupePersistantDico(str.InfoExtension);
                    groupeAttributExtension.AjouterIEnregistrable(args, attribut.Key.InfoExtension, true);
                    groupeAttributsDico.Add(groupeAttributExtension);
                }
                groupeAttributsDico.AjouterValeur(attribut.Key.Nom, str.NomValeur);
                List<ValeurAttribut> valeurs = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? attribut.Value.Where(IsEnregistrerChargerSelonNiveauHeritage).ToList() : attribut.Value;
                // An attribute with no values left to save is not added to the list, even if its
                // extension or name was already written into its dictionary.
                if (valeurs.Count > 0)
                {
                    GroupePersistantList valeurList = groupeAttributsDico.AjouterGroupeList(str.ValeurList, valeurs.Count);
                    foreach (var valeur in valeurs)
                    {
                        // Each value is written in the form GetValeurSelonEnumEnregistrerArgs
                        // returns for these args.
                        valeurList.AjouterValeur(str.Valeur, valeur.GetValeurSelonEnumEnregistrerArgs(args));
                    }
                    groupeAttributsList.Add(groupeAttributsDico);
                }
            }
        }
    }

    /// <summary>
    /// Permet de récupérer un filtre par son identifiant
    /// </summary>
    public FiltreBase? GetByIdentifiant(string id, FiltreBase type)
    {
        // Looks through the flattened FiltreWhere for a filter whose Identifiant matches id, and
        // returns default when none matches.
        return FiltreWhere.Enumerer().GetByNomOrDefault(id, _ => _.Identifiant);
    }

    /// <summary>
    /// Scalar fields are read first, because ChargerGroupes checks _Identifiant to decide whether
    /// to generate one. Every read takes its entry out of groupe. Some reads pass a second key
    /// name.
    /// </summary>
    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        _Identifiant = groupe.GetProprieteAndRemove(str.Identifiant)!;
        // A missing Sid becomes string.Empty, which makes IsAD false.
        Sid = groupe.GetProprieteAndRemove(str.Sid, null, string.Empty)!;
        // Rights are kept as the stored text and are not decoded here. A missing entry leaves the
        // right unset, and its getter returns null.
        _IsAutoriseGlobalLire = groupe.GetProprieteAndRemove(str.AutorisationGlobalLire, str.IsAutoriseGlobalLire)!;
        _IsAutoriseGlobalModifier = groupe.GetProprieteAndRemove(str.AutorisationGlobalModifier);
        _IsAutoriseGlobalAdmin = groupe.GetProprieteAndRemove(str.AutorisationGlobalAdmin);
        _IsAutoriseAdmin = groupe.GetProprieteAndRemove(str.AutorisationAdmin, str.IsAutoriseAdmin)!;
        _IsAutoriseCreer = groupe.GetProprieteAndRemove(str.AutorisationCreer, str.IsAutoriseCreerModel);
        _IsAutoriseLire = groupe.GetProprieteAndRemove(str.AutorisationLire, str.IsAutoriseLireModele);
        _IsAutoriseModifier = groupe.GetProprieteAndRemove(str.AutorisationModifier, str.IsAutoriseModifierModele);
        _IsAutoriseExporter = groupe.GetProprieteAndRemove(str.AutorisationExporter);
        _IsAutoriseSupprimer = groupe.GetProprieteAndRemove(str.AutorisationSupprimer, str.IsAutoriseSupprimerModele);
        _IsAutoriseCopier = groupe.GetProprieteAndRemove(str.AutorisationCopier, str.IsAutoriseCopierModele);
        _IsAutoriseImporter = groupe.GetProprieteAndRemove(str.AutorisationImporter);
        _IsAutorisePlanifier = groupe.GetProprieteAndRemove(str.AutorisationPlanifier);
        _IsAutorisePartager = groupe.GetProprieteAndRemove(str.AutorisationPartager);
        _IsAutoriseVoirLog = groupe.GetProprieteAndRemove(str.AutorisationVoirLog, str.IsAutoriseVoirLogModele);
        _IsAutorisePublier = groupe.GetProprieteAndRemove(str.AutorisationPublier);
        _IsAutoriseExecuter = groupe.GetProprieteAndRemove(str.AutorisationExecuter);

        RetourAvecListErreur charger = ChargerGroupes(groupe, args, isChargerDepuisGray);
        // Errors from ChargerGroupes are copied only when it reports a failure. Failures of
        // individual rights inside it are not part of that result.
        if (!charger.IsOperationReussie) retour.AddRange(charger);

        return retour;
    }

    /// <summary>
    /// Writes the stored right texts exactly as they are. Null or empty ones are skipped, so on
    /// reload they stay unset rather than becoming false.
    /// </summary>
    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(_Identifiant, str.Identifiant);
        groupe.AjouterValeur(Sid, str.Sid, string.Empty);
        if (!string.IsNullOrEmpty(_IsAutoriseGlobalLire)) groupe.AjouterValeur(_IsAutoriseGlobalLire, str.AutorisationGlobalLire);
        if (!string.IsNullOrEmpty(_IsAutoriseGlobalModifier)) groupe.AjouterValeur(_IsAutoriseGlobalModifier, str.AutorisationGlobalModifier);
        if (!string.IsNullOrEmpty(_IsAutoriseGlobalAdmin)) groupe.AjouterValeur(_IsAutoriseGlobalAdmin, str.AutorisationGlobalAdmin);
        if (!string.IsNullOrEmpty(_IsAutoriseAdmin)) groupe.AjouterValeur(_IsAutoriseAdmin, str.AutorisationAdmin);
        if (!string.IsNullOrEmpty(_IsAutoriseCreer)) groupe.AjouterValeur(_IsAutoriseCreer, str.AutorisationCreer);
        if (!string.IsNullOrEmpty(_IsAutoriseLire)) groupe.AjouterValeur(_IsAutoriseLire, str.AutorisationLire);
        if (!string.IsNullOrEmpty(_IsAutoriseModifier)) groupe.AjouterValeur(_IsAutoriseModifier, str.AutorisationModifier);
        if (!string.IsNullOrEmpty(_IsAutoriseExporter)) groupe.AjouterValeur(_IsAutoriseExporter, str.AutorisationExporter);
        if (!string.IsNullOrEmpty(_IsAutoriseSupprimer)) groupe.AjouterValeur(_IsAutoriseSupprimer, str.AutorisationSupprimer);
        if (!string.IsNullOrEmpty(_IsAutoriseCopier)) groupe.AjouterValeur(_IsAutoriseCopier, str.AutorisationCopier);
        if (!string.IsNullOrEmpty(_IsAutoriseImporter)) groupe.AjouterValeur(_IsAutoriseImporter, str.AutorisationImporter);
        if (!string.IsNullOrEmpty(_IsAutorisePlanifier)) groupe.AjouterValeur(_IsAutorisePlanifier, str.AutorisationPlanifier);
        if (!string.IsNullOrEmpty(_IsAutorisePartager)) groupe.AjouterValeur(_IsAutorisePartager, str.AutorisationPartager);
        if (!string.IsNullOrEmpty(_IsAutoriseVoirLog)) groupe.AjouterValeur(_IsAutoriseVoirLog, str.AutorisationVoirLog);
        if (!string.IsNullOrEmpty(_IsAutorisePublier)) groupe.AjouterValeur(_IsAutorisePublier, str.AutorisationPublier);
        if (!string.IsNullOrEmpty(_IsAutoriseExecuter)) groupe.AjouterValeur(_IsAutoriseExecuter, str.AutorisationExecuter);
        // Lists, filter and attributes are written after the scalar values, in the same group.
        EnregistrerGroupes(groupe, args);
    }


    #endregion Enregistrement et Chargement

    #region Copyable

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only another UtilisateurBase can be copied in. Any other ICopyable type throws
        // InterneException.
        if (elementACopier is not UtilisateurBase utilisateur) throw new InterneException($"Impossible de copier {elementACopier.GetType()} vers {GetType()}.");
        _Identifiant = utilisateur._Identifiant;
        Sid = utilisateur.Sid;
        // The right texts are copied unchanged. On this user the getter still checks for this
        // user's GetNom or the str.verrou1 marker, so a right may read differently here than on
        // the source.
        _IsAutoriseGlobalLire = utilisateur._IsAutoriseGlobalLire;
        _IsAutoriseGlobalModifier = utilisateur._IsAutoriseGlobalModifier;
        _IsAutoriseGlobalAdmin = utilisateur._IsAutoriseGlobalAdmin;
        _IsAutoriseAdmin = utilisateur._IsAutoriseAdmin;
        _IsAutoriseCreer = utilisateur._IsAutoriseCreer;
        _IsAutoriseLire = utilisateur._IsAutoriseLire;
        _IsAutoriseModifier = utilisateur._IsAutoriseModifier;
        _IsAutoriseExporter = utilisateur._IsAutoriseExporter;
        _IsAutoriseSupprimer = utilisateur._IsAutoriseSupprimer;
        _IsAutoriseCopier = utilisateur._IsAutoriseCopier;
        _IsAutoriseImporter = utilisateur._IsAutoriseImporter;
        _IsAutorisePlanifier = utilisateur._IsAutorisePlanifier;
        _IsAutorisePartager = utilisateur._IsAutorisePartager;
        _IsAutoriseVoirLog = utilisateur._IsAutoriseVoirLog;
        _IsAutorisePublier = utilisateur._IsAutorisePublier;
        _IsAutoriseExecuter = utilisateur._IsAutoriseExecuter;
        IsChargedFromLdap = utilisateur.IsChargedFromLdap;


        // The four right lists are copied by Cloneur.CopyList. NiveauHeritageAEnregistrer, _IsGray
        // and _UtilisateurGray are left as they were on this user.
        Cloneur.CopyList(Autorisations, utilisateur.Autorisations, copyArgs);
        Cloneur.CopyList(AutorisationsChamp, utilisateur.AutorisationsChamp, copyArgs);
        Cloneur.CopyList(AutorisationsEtl, utilisateur.AutorisationsEtl, copyArgs);
        Cloneur.CopyList(AutorisationsDiffusions, utilisateur.AutorisationsDiffusions, copyArgs);
        var attributsSource = utilisateur.Attributs.ToList();
        // Attributs is rebuilt with a new list per key, so adding or removing values on one user
        // does not change the other user's lists.
        Attributs = new ListeAttributsValeurs();
        foreach (var attribut in attributsSource) Attributs.Add(attribut.Key, new List<ValeurAttribut>(attribut.Value));
        // Copies into the existing FiltreWhere, so that filter must not be null at this point.
        FiltreWhere.Copy(utilisateur.FiltreWhere, copyArgs);
    }

    #endregion Copyable

    #region Initialisation

    /// <summary>
    /// Resets every field to its empty state: no rights stored, empty lists, not loaded from LDAP.
    /// The filter becomes a new And group with a fresh Guid identifier.
    /// </summary>
    protected virtual void Initialiser()
    {
        _Identifiant = null!;
        Sid = string.Empty;
        _IsAutoriseGlobalLire = null!;
        _IsAutoriseGlobalModifier = null!;
        _IsAutoriseGlobalAdmin = null!;
        _IsAutoriseAdmin = null!;
        _IsAutoriseCreer = null!;
        _IsAutoriseLire = null!;
        _IsAutoriseModifier = null!;
        _IsAutoriseExporter = null!;
        _IsAutoriseSupprimer = null!;
        _IsAutoriseCopier = null!;
        _IsAutoriseImporter = null!;
        _IsAutorisePlanifier = null!;
        _IsAutorisePartager = null!;
        _IsAutoriseVoirLog = null!;
        _IsAutorisePublier = null!;
        _IsAutoriseExecuter = null!;
        IsChargedFromLdap = false;
        Autorisations = new List<Autorisation<Modele>>();
        AutorisationsChamp = new List<AutorisationModeleChamp>();
        AutorisationsEtl = new List<AutorisationProgrammable>();
        AutorisationsDiffusions = new List<AutorisationProgrammable>();
        Attributs = new ListeAttributsValeurs();
        // The Guid gives each new user's root filter group its own identifier.
        FiltreWhere = new(Guid.NewGuid().ToString(), null) { Operateur = EnumOperateurLogique.And };
    }

    #endregion Initialisation

    #region Methode

    /// <summary>
    /// True when the right's Heritage says it belongs to the level set by SetNiveauAEnregistrer.
    /// </summary>
    private bool IsEnregistrerChargerSelonNiveauHeritage<T>(AutorisationBase<T> a) => a.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
    private bool IsEnregistrerChargerSelonNiveauHeritage(FiltreBase a) => a.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
    /// <summary>
    /// An attribute passes only when it has values and at least one of them matches the level. An
    /// attribute with no values never passes.
    /// </summary>
    private bool IsEnregistrerChargerSelonNiveauHeritage(KeyValuePair<Attribut, List<ValeurAttribut>> a) => a.Value.Count > 0 && a.Value.Any(IsEnregistrerChargerSelonNiveauHeritage);
    /// <summary>
    /// A single attribute value passes when its own Heritage matches the current save level.
    /// </summary>
    private bool IsEnregistrerChargerSelonNiveauHeritage(ValeurAttribut a) => a.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);

    #endregion Methode
}
