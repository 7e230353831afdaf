/*
 * Backs the sharing panel of a project item, which has a public-access switch with a right picked
 * from a single-selection list and a list of users with their rights. The constructor builds the
 * public-access choices, preselects the one matching the item's current public right, and sets the
 * switch from that right. The switch setter and the selector's change handler apply the same rule
 * when writing the effective right into the shared access object, so it follows whichever of the
 * two the user changes. ChargerGestionUtilisateurs loads user management on a worker task while
 * the calling thread waits, then falls back to the project's admins if the list is still empty.
 * Changes are committed through an undo/redo action built over this object and the access object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele;

public sealed partial class PartageItemDC : ProprieteVueModeleDCBase
{
    private readonly Projet projet;
    private readonly IAccesVM accesVM;
    private readonly SourceProjetClient sourceProjetClient;
    /// <summary>
    /// Optional extra action, null when not given, that is appended as a sub-action of every
    /// modification undo/redo built here.
    /// </summary>
    private readonly UndoRedoBase bonusUndoRedo;
    private readonly SelecteurUnique<NommableValeurTraduisibleVM<EnumDroit>> accesPublicSelector;
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> droitsAccesPublicItems;
    private readonly MyObservableCollectionSimple<UtilisateurDroitVM> utilisateurDroits;
    /// <summary>
    /// Becomes true only once AjouterUtilisateursParDefaut has run; adding users by hand never sets
    /// it.
    /// </summary>
    private bool hasDefaultUsers;
    /// <summary>
    /// Backing value of IsAccesPublic, also read by the selector handler so both paths compute the
    /// same effective right.
    /// </summary>
    private bool isAccesPublicValue;

    public PartageItemDC(Projet projet, IAccesVM acces, SourceProjetClient sourceProjetCLient, UndoRedoManager undoRedoManager, bool hasAccesModification, UndoRedoBase sousActionBonus = null)
        : base(false, undoRedoManager, true)
    {
        this.projet = projet;
        accesVM = acces;
        sourceProjetClient = sourceProjetCLient;
        bonusUndoRedo = sousActionBonus;
        HasAccesModification = hasAccesModification;
        // Created before the items because CreateAccesPublicItem hands this selector to each item,
        // so it must exist when the list below is built.
        accesPublicSelector = new SelecteurUnique<NommableValeurTraduisibleVM<EnumDroit>>(string.Empty);
        SelecteurAccesPublic.SelectionChanged += OnSelecteurAccesPublicChanged;
        // The offered rights depend on HasAccesModification; the next statement selects the item
        // equal to the current public right, or the first one if none matches, and throws if the
        // list is empty.
        droitsAccesPublicItems = new ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>>(EnumDroitHelper.GetAccesPublic(HasAccesModification).Select(CreateAccesPublicItem));
        (ListeDroitsAccesPublic.FirstOrDefault(IsMatchingAccesPublic) ?? ListeDroitsAccesPublic.First()).IsSelected = true;
        // Runs after the preselection so the setter finds a SelectedItem and writes it back; a
        // current right of Aucun starts the switch off and writes Aucun.
        IsAccesPublic = accesVM.Droit.AccesPublic != EnumDroit.Aucun;
        // Starts empty; entries come only from AjouterUtilisateurs and
        // AjouterUtilisateursParDefaut.
        utilisateurDroits = [];
        SetHasDefaultUsers(check: false);
    }

    internal bool GetHasDefaultUsers()
    {
        return hasDefaultUsers;
    }

    private void SetHasDefaultUsers(bool check)
    {
        hasDefaultUsers = check;
    }

    public SelecteurUnique<NommableValeurTraduisibleVM<EnumDroit>> SelecteurAccesPublic => accesPublicSelector;

    public ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> ListeDroitsAccesPublic => droitsAccesPublicItems;

    public MyObservableCollectionSimple<UtilisateurDroitVM> ListeUtilisateursUtilised => utilisateurDroits;

    /// <summary>
    /// When the running product is MyLicences the label names the MyIdentity enterprise product,
    /// otherwise the running product's own enterprise name.
    /// </summary>
    public string LibelleAccessibleTousUtilisateurs => string.Format(
        Traduction.rs_AccessibleUtilisateurs0,
        EditeurRUI.Produit == EnumProduit.MyLicences
            ? Editeur.GetNomProduit(EnumProduit.MyIdentity, true, EnumGamme.Entreprise)
            : EditeurRUI.GetNomProduit(true, EnumGamme.Entreprise));

    public bool IsAccesPublic
    {
        get => isAccesPublicValue;
        set
        {
            isAccesPublicValue = value;
            if (accesVM != null && SelecteurAccesPublic.SelectedItem != null)
            {
                // On gives the selected right, off gives Aucun; with no access object or no
                // selection nothing is written, but the value and the notification still change.
                accesVM.AccesPublic = value ? SelecteurAccesPublic.SelectedItem.Valeur : EnumDroit.Aucun;
            }
            OnPropertyChanged(isAccesPublicPropertyName);
        }
    }

    /// <summary>
    /// Computed once from the expression so the notified name follows renames of the property.
    /// </summary>
    private static readonly string isAccesPublicPropertyName = ReflexionHelper<PartageItemDC>.GetNomMembreAvecAjout(x => x.IsAccesPublic);

    private bool chargementEnCours;

    /// <summary>
    /// Set around the blocking load in ChargerGestionUtilisateurs so the view can show a busy
    /// state.
    /// </summary>
    public bool IsChargementEnCours
    {
        get => chargementEnCours;
        set
        {
            chargementEnCours = value;
            OnPropertyChanged(isChargementEnCoursPropertyName);
        }
    }

    private static readonly string isChargementEnCoursPropertyName = ReflexionHelper<PartageItemDC>.GetNomMembreAvecAjout(x => x.IsChargementEnCours);

    private string libelleChargement;

    public string LibelleChargementEnCours
    {
        get => libelleChargement;
        set
        {
            libelleChargement = value;
            OnPropertyChanged(libelleChargementPropertyName);
        }
    }

    private static readonly string libelleChargementPropertyName = ReflexionHelper<PartageItemDC>.GetNomMembreAvecAjout(x => x.LibelleChargementEnCours);

    private bool afficherChargementBoutonAnnuler;

    public bool IsAfficherChargementBoutonAnnuler
    {
        get => afficherChargementBoutonAnnuler;
        set
        {
            afficherChargementBoutonAnnuler = value;
            OnPropertyChanged(isAfficherChargementBoutonAnnulerPropertyName);
        }
    }

    private static readonly string isAfficherChargementBoutonAnnulerPropertyName = ReflexionHelper<PartageItemDC>.GetNomMembreAvecAjout(x => x.IsAfficherChargementBoutonAnnuler);

    public bool HasAccesModification { get; }

    /// <summary>
    /// Built on first read and cached in ajouterUtilisateursCmd, so every read returns the same
    /// command.
    /// </summary>
    public ICommand AjouterUtilisateursCommand => ajouterUtilisateursCmd ??= new DelegateCommand(AjouterUtilisateurs);

    private void AjouterUtilisateurs()
    {
        // The chooser receives the users already listed and searches in UtilisateursLicences mode;
        // the other arguments pass through as they stand.
        var window = new ChoixUtilisateursDC(sourceProjetClient.PersistanceProjet, Traduction.rs_AjouterUnDesUtilisateurs, Traduction.rs_RechercherUnElement, Traduction.rs_ElementsSelectionnes, true, true, HasAccesModification, null, ListeUtilisateursUtilised.Select(x => x.ObjetBinded).ToList(), true, EnumModeRechercheUtilisateur.UtilisateursLicences);
        // Entries are added only when the window reports confirmation; cancelling changes nothing.
        if (WindowManager.ShowWindow(new FormChoixUtilisateurs(window), window, true, true))
        {
            foreach (var item in window.Destinataires)
            {
                // An entry already known to the project's user management is reused instead of
                // creating a second object.
                var utilisateurBase = item.GetUtilisateurBaseDeGestionUtilisateurSiExiste(projet.GestionUtilisateurs);
                if (utilisateurBase == null)
                {
                    // An unknown entry is created from the selection and registered in the
                    // project's users or groups by its type; any other type is not registered.
                    utilisateurBase = item.GenererNouvelUtilisateurBaseIdentityProviderFromSelection(projet);
                    switch (utilisateurBase)
                    {
                        case Utilisateur item2:
                            projet.GestionUtilisateurs.Utilisateurs.Add(item2);
                            break;
                        case UtilisateurGroupe item3:
                            projet.GestionUtilisateurs.Groupes.Add(item3);
                            break;
                    }
                }
                // Entries that could be neither found nor created are skipped.
                if (utilisateurBase == null) continue;
                if (utilisateurBase.IsAD && !utilisateurBase.IsChargedFromLdap)
                {
                    // Directory entries not yet loaded from LDAP get their details copied from the
                    // chooser's selection.
                    item.AffecterInformationsUtilisateurIdentityProvider(utilisateurBase);
                }
                // Every entry confirmed in one pass gets the same right, the one picked in the
                // window, with a fresh Heritage.
                ListeUtilisateursUtilised.Add(new UtilisateurDroitVM(this, utilisateurBase, window.SelectedDroit.Valeur, HasAccesModification, new Heritage()));
            }
        }
    }

    private ICommand ajouterUtilisateursCmd;

    private void OnSelecteurAccesPublicChanged(object sender, SelectionEventArgs args)
    {
        if (accesVM != null && SelecteurAccesPublic.SelectedItem != null)
        {
            // Same rule as the IsAccesPublic setter, so changing the right while the switch is off
            // keeps the public right at Aucun.
            accesVM.AccesPublic = isAccesPublicValue ? SelecteurAccesPublic.SelectedItem.Valeur : EnumDroit.Aucun;
        }
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // This panel only edits existing items; asking for a creation action always throws.
        throw new InterneException(Traduction.ex_NotImplemented);
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // The action wraps both this object and the access object.
        var undoRedoBase = new ShareAccessCommand(this, accesVM);
        if (bonusUndoRedo != null)
        {
            undoRedoBase.AddSousAction(bonusUndoRedo);
        }
        return undoRedoBase;
    }

    public void ChargerGestionUtilisateurs()
    {
        IsChargementEnCours = true;
        LibelleChargementEnCours = Traduction.rs_ChargementGestionUtilisateurs;
        // Blocks the calling thread until the worker task ends, so the flag is cleared only after
        // loading finishes.
        var retourAvecErreur = ThreadingHelper.CallAndWait<IRetourAvecErreur>(ChargerGestionUtilisateursAsync);
        IsChargementEnCours = false;
        if (!retourAvecErreur.IsOperationReussie)
        {
            // A failed load is shown but not fatal: the fallback and the command refresh below
            // still run.
            Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
        }
        if (!ListeUtilisateursUtilised.Any())
        {
            AjouterUtilisateursParDefaut();
        }
        // Refreshes CanExecute because loading changed state that commands may depend on.
        CommandHelper.MettreAJourCanExecute();
    }

    private void AjouterUtilisateursParDefaut()
    {
        ListeUtilisateursUtilised.AddRange(GetUtilisateursParDefaut());
        // The flag is set even when no admin exists and nothing was added.
        SetHasDefaultUsers(check: true);
    }

    private IEnumerable<UtilisateurDroitVM> GetUtilisateursParDefaut()
    {
        // Default users are the project's administrators, who may view shared users. They are
        // listed with the current public right. Sorting uses the upper-cased identifier, so "bob"
        // and "Bob" sort together.
        return from user in projet.GestionUtilisateurs.Utilisateurs
               where user.IsUtilisateurAdmin
               select new UtilisateurDroitVM(this, user, accesVM.Droit.AccesPublic, HasAccesModification, new Heritage())
               into x
               orderby x.ObjetBinded.Identifiant.ToUpper()
               select x;
    }

    private NommableValeurTraduisibleVM<EnumDroit> CreateAccesPublicItem(EnumDroit droit)
    {
        // Passing the selector ties every item to the one single-selection group; labels come from
        // EnumDroitHelper.GetLibelle.
        return new NommableValeurTraduisibleVM<EnumDroit>(droit, EnumDroitHelper.GetLibelle, SelecteurAccesPublic);
    }

    private bool IsMatchingAccesPublic(NommableValeurTraduisibleVM<EnumDroit> r)
    {
        return r.Valeur == accesVM.Droit.AccesPublic;
    }

    private Task<IRetourAvecErreur> ChargerGestionUtilisateursAsync()
    {
        // Task.Run moves the loading off the calling thread, whose wait is in
        // ChargerGestionUtilisateurs.
        return Task.Run(ExecuterChargementUtilisateurs);
    }

    private IRetourAvecErreur ExecuterChargementUtilisateurs()
    {
        // The full user management is loaded only once; later calls go straight to loading the
        // item's users.
        if (!projet.GestionUtilisateurs.IsCharged)
        {
            var retourAvecErreur = sourceProjetClient.PersistanceProjet.ChargerGestionUtilisateursComplete(projet.GestionUtilisateurs, null, false, false);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }
            // The logged user is looked up again by identifier in the freshly loaded list and
            // stored back, so it points at an object from that list.
            var utilisateurLogged = projet.GestionUtilisateurs.Utilisateurs.GetByIdentifiant(sourceProjetClient.UtilisateurLogged.Identifiant);
            sourceProjetClient.UtilisateurLogged = utilisateurLogged;
        }
        var retourAvecListErreurEtWarnings = new RetourAvecListErreurEtWarnings(false);
        var list = new List<string>();
        var list2 = new List<string>();
        // Splits the item's rights by kind: group identifiers go to list2, user identifiers to
        // list.
        foreach (var droitUtilisateursBase in accesVM.Droit.DroitUtilisateursBase)
        {
            if (droitUtilisateursBase.IsGroupe)
            {
                list2.Add(droitUtilisateursBase.SidOuIdUtilisateurBase);
            }
            else
            {
                list.Add(droitUtilisateursBase.SidOuIdUtilisateurBase);
            }
        }
        var retourAvecListErreurEtWarnings2 = sourceProjetClient.PersistanceProjet.ChargerUtilisateursAvecGroupes(list, list2, true, false, false, EnumEnregistrerArgs.Standard, false);
        retourAvecListErreurEtWarnings.Erreurs.AddRange(retourAvecListErreurEtWarnings2.Erreurs);
        retourAvecListErreurEtWarnings.Warnings.AddRange(retourAvecListErreurEtWarnings2.Warnings);
        // Errors take precedence; warnings are reported only when there are no errors.
        if (retourAvecListErreurEtWarnings.Erreurs.Any())
        {
            return RetourAvecErreurHelper.ToRetourAvecErreur(retourAvecListErreurEtWarnings);
        }
        if (retourAvecListErreurEtWarnings.Warnings.Count > 0)
        {
            // Warnings are turned into a return built from their message and detail, which
            // ChargerGestionUtilisateurs shows when the operation is not marked successful.
            return new RetourAvecErreur(false, retourAvecListErreurEtWarnings.MessageWarnings, retourAvecListErreurEtWarnings.DetailWarnings, false, null);
        }
        return RetourAvecErreur.OperationReussie;
    }
}
