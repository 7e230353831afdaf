/*
 * Models a user group that keeps two parallel member lists: Utilisateurs holds the user objects,
 * and IdUtilisateursDuGroupe holds their identifiers. Loading goes Charger, then ChargerEnfants:
 * stored identifiers are merged into the identifier list and then resolved into users through
 * parentGestion. Enregistrer mirrors this and writes identifiers only. The three Migrer methods
 * copy model, field and filter permissions from _UtilisateurGray and from the group of the same
 * name, and skip the default group. AugmenterHeritageItemGroupe raises the inheritance level of
 * every filter, attribute and permission held.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyInterface.Ressource;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.BI.Securite.Classe;

[DebuggerDisplay("Nom = {Nom}")]
[ClasseAutomatized(HasPostCharger = true, HasPostEnregistrer = true, Cle = "UserGroup")]
public sealed partial class UtilisateurGroupe : UtilisateurBase, IEnumerable, INom, IInfoExtension
{
    /// <summary>
    /// Used by CreerInstance for copies; only the two lists are created here, so Nom and
    /// InfoExtension are left unassigned until Copy or Initialiser runs.
    /// </summary>
    private UtilisateurGroupe()
    {
        Utilisateurs = new List<Utilisateur>();
        idUtilisateursDuGroupe = new List<string>();
    }

    /// <inheritdoc />
    public UtilisateurGroupe(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs parent)
        : base(generateurIdentifiantModele, parent)
    {
        parentGestion = parent;
        Utilisateurs = new List<Utilisateur>();
        idUtilisateursDuGroupe = new List<string>();
    }

    /// <inheritdoc />
    public UtilisateurGroupe(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs parent, string nom)
        : base(generateurIdentifiantModele, parent)
    {
        parentGestion = parent;
        Utilisateurs = new List<Utilisateur>();
        idUtilisateursDuGroupe = new List<string>();
        Nom = nom;
    }

    /// <summary>
    /// Takes Nom from the Gray group and materializes enfants once, so the same list backs
    /// Utilisateurs while the identifier list is derived from it; children u1 and u2 give
    /// identifiers [u1, u2].
    /// </summary>
    internal UtilisateurGroupe(UtilisateurGrayBase groupe, IEnumerable<Utilisateur> enfants, IFournisseurModele fournisseurModele,
        GestionUtilisateurs gestionUtilisateurs)
        : base(groupe, fournisseurModele, gestionUtilisateurs)
    {
        parentGestion = gestionUtilisateurs;
        Nom = groupe.Nom;
        var list = enfants.ToList();
        Utilisateurs = list;
        idUtilisateursDuGroupe = list.Select(a => a.Identifiant).ToList();
    }

    /// <summary>
    /// Lets callers in the assembly reach the protected Initialiser, which resets InfoExtension and
    /// sets Nom to empty.
    /// </summary>
    internal void InitialiserGroupe()
    {
        Initialiser();
    }

    [ProprieteAutomatized(ValeurParDefaut = "$new InfoExtension()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet, Cle = "InfoExtension")]
    public InfoExtension InfoExtension { get; private set; }

    [ProprieteAutomatized(ValeurParDefaut = "", Cle = "Name")]
    public string Nom { get; set; }

    internal override string GetIdentifiantInterne()
    {
        return Identifiant;
    }

    /// <summary>
    /// Not persisted; membership is saved as identifiers by EnregistrerEnfants and rebuilt by
    /// ChargerEnfants.
    /// </summary>
    [ProprieteAutomatized(IsInitialiser = false, IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Utilisateur> Utilisateurs { get; set; }

    /// <summary>
    /// Returns the live list, so callers may change its contents, as ChargerFromLdap and
    /// ChargerEnfants do; Add and Remove do not keep it in step with Utilisateurs.
    /// </summary>
    public List<string> IdUtilisateursDuGroupe
    {
        get { return idUtilisateursDuGroupe; }
    }

    /// <summary>
    /// Grants modification rights on each model listed by the Gray user; nothing happens without a
    /// Gray source or for the default group.
    /// </summary>
    protected override void MigrerAutorisationModele()
    {
        if (_UtilisateurGray == null)
        {
            return;
        }

        if (IsGroupeBase)
        {
            return;
        }

        foreach (ModelLoader variable in _UtilisateurGray.ModeleAutoriseList)
        {
            Autorisations.Add(new Autorisation<Modele>(variable.TrouverModele(), EnumAutorisation.AutorisedModification));
        }
    }

    protected override void MigrerAutorisationsChamps()
    {
        if (_UtilisateurGray == null)
        {
            return;
        }

        if (IsGroupeBase)
        {
            return;
        }

        // A Gray parent named as the admin group takes its permissions from the default group; any
        // other parent is matched by name in parentGestion.Groupes.
        var nom = _UtilisateurGray.GetParent().Nom == MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomAdmin
            ? MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomGroupeParDefaut
            : _UtilisateurGray.GetParent().Nom;
        var byNomOrDefault =
            NomHelper.GetByNomOrDefault(parentGestion.Groupes, nom, (UtilisateurGroupe a1) => a1.Nom);
        if (byNomOrDefault != null)
        {
            // Each field permission of the matched group is copied with its access forced to
            // Interdit, whatever it was there.
            foreach (var autorisationsChamp in byNomOrDefault.AutorisationsChamp)
            {
                AutorisationsChamp.Add(new AutorisationModeleChamp(autorisationsChamp.Modele, autorisationsChamp.ElementAutorised,
                    EnumAutorisation.Interdit));
            }
        }

        // Runs after the copy above on purpose, so IsChargeSansRestrictionEcriture sees the copied
        // entries: a forbidden field is added only when no existing entry for the same identifier
        // has a non-read access.
        foreach (var variable in _UtilisateurGray.ModeleAutoriseList)
        {
            foreach (var a2 in variable.GetNomsChampsInterdits().Where(IsChampSansRestrictionEcriture))
            {
                AutorisationsChamp.Add(new AutorisationModeleChamp(variable.TrouverModele(), a2, EnumAutorisation.Interdit));
            }
        }
    }

    protected override void MigrerAutorisationsFiltres()
    {
        if (_UtilisateurGray == null)
        {
            return;
        }

        if (IsGroupeBase)
        {
            return;
        }

        var nom = _UtilisateurGray.GetParent().Nom == MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomAdmin
            ? MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomGroupeParDefaut
            : _UtilisateurGray.GetParent().Nom;
        var byNomOrDefault = NomHelper.GetByNomOrDefault(parentGestion.Groupes, nom, (UtilisateurGroupe a1) => a1.Nom);
        // The matched group's whole filter is cloned into a single child of FiltreWhere, and only
        // when it has an active filter; re-parenting keeps the tree links pointing at this group.
        if (byNomOrDefault != null && byNomOrDefault.FiltreWhere.HasFiltreActif())
        {
            var item = Cloneur.Cloner(byNomOrDefault.FiltreWhere);
            item.Parent = FiltreWhere;
            FiltreWhere.Liste.Add(item);
        }

        if (!_UtilisateurGray.GetFiltreGroupe().HasFiltreActif())
        {
            return;
        }

        // Unlike the block above, each Gray group filter is cloned and appended separately.
        foreach (var filtre in _UtilisateurGray.GetFiltreGroupe().Liste)
        {
            var item2 = Cloneur.Cloner(filtre);
            item2.Parent = FiltreWhere;
            FiltreWhere.Liste.Add(item2);
        }
    }

    public void AugmenterHeritageItemGroupe()
    {
        // The Any check skips enumerating an empty filter tree; the other collections are walked
        // in all cases.
        if (FiltreWhere.Liste.Any())
        {
            FiltreWhere.Enumerer().ForEach(a => a.Heritage.AugmenterHeritage());
        }

        Attributs.Values.ForEach(a1 => a1.ForEach(a2 => a2.Heritage.AugmenterHeritage()));
        Autorisations.ForEach(a => a.AugmenterHeritageItemGroupe());
        AutorisationsChamp.ForEach(a => a.AugmenterHeritageItemGroupe());
        AutorisationsDiffusions.ForEach(a => a.AugmenterHeritageItemGroupe());
        AutorisationsEtl.ForEach(a => a.AugmenterHeritageItemGroupe());
    }

    /// <summary>
    /// Compares Nom with a resource string; the default group is excluded from the migrations and
    /// from member removal, and saves no children in MultiGrayMaitre mode.
    /// </summary>
    public bool IsGroupeBase
    {
        get { return Nom == MyKernel_BI_Resume_Securite_Groupe.NomGroupeParDefaut; }
    }

    public bool IsGroupeAdmin
    {
        get { return Nom == MyKernel_BI_Resume_Securite_Groupe.NomAdmin; }
    }

    public static string NomDuGroupeAdmin
    {
        get { return MyKernel_BI_Resume_Securite_Groupe.NomAdmin; }
    }

    /// <summary>
    /// Duplicates are ignored using List.Contains equality; only Utilisateurs changes, not the
    /// identifier list.
    /// </summary>
    public void Add(Utilisateur enfant)
    {
        if (!Utilisateurs.Contains(enfant))
        {
            Utilisateurs.Add(enfant);
        }
    }

    /// <summary>
    /// Removing a member from the default group silently does nothing.
    /// </summary>
    public void Remove(Utilisateur enfant)
    {
        if (!IsGroupeBase)
        {
            Utilisateurs.Remove(enfant);
        }
    }

    public bool Contains(Utilisateur enfant)
    {
        return Utilisateurs.Contains(enfant);
    }

    public IEnumerator<Utilisateur> GetEnumerator()
    {
        return Utilisateurs.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Overwrites Nom and Sid and appends only new SIDs to the identifier list; matching users are
    /// resolved later, in ChargerEnfants.
    /// </summary>
    public void ChargerFromLdap(InfoGroupeIdentityProvider info)
    {
        Nom = info.Nom;
        Sid = info.Sid;
        IdUtilisateursDuGroupe.AddRangeIfNotContains(info.SidUtilisateurs);
        IsChargedFromLdap = true;
    }

    protected override string GetNom()
    {
        return Nom;
    }

    /// <summary>
    /// An empty list clears every ETL permission; otherwise only permissions whose element matches
    /// an ETL identifier survive, so ETLs A and B with permissions on A and C leave only A.
    /// </summary>
    public void NettoyerEtlExport(List<ProgrammeEtl> listeETLs)
    {
        if (listeETLs.Count == 0)
        {
            AutorisationsEtl.Clear();
            return;
        }

        AutorisationsEtl.RemoveAll(a => !listeETLs.Exists(b => b.Identifiant == a.ElementAutorised.Identifiant));
    }

    public void NettoyerModelesExport(List<ItemProjetBase> modeles)
    {
        if (modeles.Count == 0)
        {
            Autorisations.Clear();
            return;
        }

        // The project tree is flattened first, so permissions on nested items are kept too.
        var modelesPlat = ItemProjetHelper.EnumererArbreItemProjet(modeles).ToList();
        Autorisations.RemoveAll(a => !modelesPlat.Exists(b => b.Identifiant == a.ElementAutorised.Identifiant));
    }

    public override string GetPrefixeIdentifiant(FiltreBase type)
    {
        return MyKernel_BI_Resume_Securite_Groupe.PrefixeIdentifiantUtilisateurGroupe;
    }

    /// <summary>
    /// In MultiGrayMaitre mode the default group writes no children, and the admin group writes
    /// every distinct non-null identifier. Other groups drop users that are AD when the group
    /// itself is AD. Every other mode writes all distinct identifiers without filtering out nulls.
    /// </summary>
    private void EnregistrerEnfants(GroupePersistantDico groupePersistant, EnumEnregistrerArgs args)
    {
        switch (args)
        {
            case EnumEnregistrerArgs.MultiGrayMaitre:
                if (!IsGroupeBase)
                {
                    if (IsGroupeAdmin)
                    {
                        groupePersistant.AjouterFromIList(Utilisateurs.Select(a1 => a1.Identifiant).Distinct().Where(a1 => a1 != null)
                            .ToList(), MyKernel_BI_Resume_Securite_Groupe.Enfants);
                    }
                    else
                    {
                        groupePersistant.AjouterFromIList(Utilisateurs.Where(IsUtilisateurAEnregistrer).Select(a1 => a1.Identifiant).Distinct().Where(a1 => a1 != null)
                            .ToList(), MyKernel_BI_Resume_Securite_Groupe.Enfants);
                    }
                }

                break;
            default:
                groupePersistant.AjouterFromIList(Utilisateurs.Select(a1 => a1.Identifiant).Distinct().ToList(),
                    MyKernel_BI_Resume_Securite_Groupe.Enfants);
                break;
        }
    }

    private RetourAvecListErreur ChargerEnfants(GroupePersistantDico groupePersistant)
    {
        // GetListAndRemove takes the entry out of the dictionary; identifiers are merged without
        // duplicates, then each is looked up in parentGestion and unknown ones are dropped.
        var list = groupePersistant.GetListAndRemove(MyKernel_BI_Resume_Securite_Groupe.Enfants);
        if (list != null)
        {
            foreach (var item in list.Where(IsNouvelIdentifiant))
            {
                IdUtilisateursDuGroupe.Add(item);
            }
        }

        if (IdUtilisateursDuGroupe != null && IdUtilisateursDuGroupe.Any())
        {
            Utilisateurs.AddRangeIfNotContains(IdUtilisateursDuGroupe.Select(GetUtilisateurParIdentifiant).Where(a1 => a1 != null));
        }

        return new RetourAvecListErreur();
    }

    public override ICopyable CreerInstance()
    {
        return new UtilisateurGroupe();
    }

    /// <summary>
    /// A failed base load is returned at once. Otherwise InfoExtension, Nom and the children load
    /// in that order, and only a failing child load adds errors to the result.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
        bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        var retourAvecListErreur = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourAvecListErreur.IsOperationReussie)
        {
            return retourAvecListErreur;
        }

        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension,
            MyKernel_BI_Resume_Securite_Groupe.InfoExtension, null);
        Nom = groupe.GetProprieteAndRemove(MyKernel_BI_Resume_Securite_Groupe.Nom, null);
        var retourAvecListErreur2 = ChargerEnfants(groupe);
        if (!retourAvecListErreur2.IsOperationReussie)
        {
            retour.AddRange(retourAvecListErreur2);
        }

        return retour;
    }

    /// <summary>
    /// Writes in the same order Charger reads: base data, InfoExtension, Nom, then the child
    /// identifiers.
    /// </summary>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        groupe.AjouterIEnregistrable(args, InfoExtension,
            false, MyKernel_BI_Resume_Securite_Groupe.InfoExtension);
        groupe.AjouterValeur(Nom, MyKernel_BI_Resume_Securite_Groupe.Nom, string.Empty);
        EnregistrerEnfants(groupe, args);
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        // The type check comes after base.Copy, so the base copy has already run on a mismatched
        // element before the exception is thrown.
        if (elementACopier is not UtilisateurGroupe utilisateurGroupe)
        {
            throw new InterneException("Impossible de copier un élément de type " + elementACopier.GetType() +
                                       " dans un élément de type " + GetType() + ".");
        }

        InfoExtension.Copy(utilisateurGroupe.InfoExtension, copyArgs);
        Nom = utilisateurGroupe.Nom;
        Cloneur.CopyList(Utilisateurs, utilisateurGroupe.Utilisateurs, copyArgs);
    }

    protected override void Initialiser()
    {
        base.Initialiser();
        InfoExtension = new InfoExtension();
        Nom = string.Empty;
    }

    public override string Cle
    {
        get { return MyKernel_BI_Resume_Securite_Groupe.Cle; }
    }

    /// <summary>
    /// True when no existing field permission for this identifier grants more than read access.
    /// </summary>
    private bool IsChampSansRestrictionEcriture(string identifiantChamp)
    {
        return AutorisationsChamp.All(a1 => a1.AccessType.JeSuisEnLecture() || a1.ElementAutorised.Identifiant != identifiantChamp);
    }

    /// <summary>
    /// Excludes a user only when both the group and that user are AD.
    /// </summary>
    private bool IsUtilisateurAEnregistrer(Utilisateur utilisateur)
    {
        return !IsAD || !utilisateur.IsAD;
    }

    private bool IsNouvelIdentifiant(string identifiant)
    {
        // Keeps ChargerEnfants from adding an identifier the list already holds.
        return !IdUtilisateursDuGroupe.Contains(identifiant);
    }

    private Utilisateur GetUtilisateurParIdentifiant(string identifiant)
    {
        // Returns what parentGestion gives for the identifier; ChargerEnfants drops null results.
        return parentGestion.GetUtilisateurByIdentifiant(identifiant);
    }
}
