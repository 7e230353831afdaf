/*
 * Data context for a dialog that picks recipients (users, and groups when enabled) and,
 * optionally, a right. The constructor creates a user search, a group search only when groups are
 * shown, and a list of rights only when rights are shown. It then pre-fills the recipients from
 * the given selection. The add commands pass the selected item of the matching search to
 * AjouterDestinataire, which skips entries with an existing Identifiant and, in single-selection
 * mode, replaces the current recipient. OK and Cancel close the window through WindowManager, and
 * the two calls differ only in their second argument.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele.MyEnum;

namespace MyKernel.RUI.VueModele;

public sealed class ChoixUtilisateursDC : VueModeleBaseDC
{
    #region Fields

    private readonly string titre;
    private readonly string libelleSuperieur;
    private readonly string libelleInferieur;
    private readonly bool isAfficherGroupes;
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> listeDroits;
    private readonly ObservableCollection<SelectedUtilisateurBaseVM> destinataires;
    private readonly RechercheUtilisateurBaseVM rechercheUtilisateur;
    private readonly RechercheUtilisateurBaseVM rechercheGroupe;
    private readonly bool isAfficheDroit;
    private readonly bool isSelectionnePlusieurUtilisateurs;

    private NommableValeurTraduisibleVM<EnumDroit> selectedDroit;
    private static readonly string proprieteSelectedDroit = ReflexionHelper<ChoixUtilisateursDC>.GetNomMembreAvecAjout(e => e.SelectedDroit);

    #endregion

    #region Constructors

    public ChoixUtilisateursDC(PersistanceProjetClient persistanceProjet, string titre, string libelleSuperieur,
        string libelleInferieur, bool isSelectionnePlusieurUtilisateurs, bool isAfficheDroit, bool hasAccesModification,
        IEnumerable<UtilisateurBaseHeritage> utilisateursSelected, List<UtilisateurBase> utilisateursNonSelectionnable, bool isAfficherGroupes, EnumModeRechercheUtilisateur modeRecherche)
    {
        this.titre = titre;
        this.isAfficheDroit = isAfficheDroit;
        this.isAfficherGroupes = isAfficherGroupes;
        this.libelleSuperieur = libelleSuperieur;
        this.libelleInferieur = libelleInferieur;
        this.isSelectionnePlusieurUtilisateurs = isSelectionnePlusieurUtilisateurs;

        rechercheUtilisateur = new RechercheUtilisateurBaseVM(
            EnumTypeRechercheUtilisateur.Utilisateurs, persistanceProjet, utilisateursNonSelectionnable, modeRecherche, false);
        // When groups are hidden, rechercheGroupe stays null, and so does RechercheGroupe.
        if (isAfficherGroupes)
        {
            // The group search always uses EnumModeRechercheUtilisateur.Tout, whatever
            // modeRecherche is passed.
            rechercheGroupe = new RechercheUtilisateurBaseVM(
                EnumTypeRechercheUtilisateur.Groupes, persistanceProjet, utilisateursNonSelectionnable, EnumModeRechercheUtilisateur.Tout, false);
        }

        if (this.isAfficheDroit)
        {
            // The available rights depend on hasAccesModification, and each one is labelled with
            // its ToString. The first right is selected by default, and First throws if the helper
            // returns none.
            listeDroits = new ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>>(
                EnumDroitHelper.GetDroitsUtilisateurs(hasAccesModification).Select(e => new NommableValeurTraduisibleVM<EnumDroit>(e, f => f.ToString())));
            SelectedDroit = ListeDroits.First();
        }

        // The collection is always created, even without a pre-selection. Pre-selected entries are
        // added directly and do not go through AjouterDestinataire.
        destinataires = [];
        if (utilisateursSelected != null)
        {
            foreach (var utilisateurBaseHeritage in utilisateursSelected)
            {
                // Users become SelectedUtilisateurVM and groups keep their Heritage value. Any
                // other UtilisateurBase is skipped.
                if (utilisateurBaseHeritage.UtilisateurBase is Utilisateur utilisateur)
                {
                    Destinataires.Add(new SelectedUtilisateurVM(utilisateur));
                }
                else if (utilisateurBaseHeritage.UtilisateurBase is UtilisateurGroupe groupe)
                {
                    Destinataires.Add(new SelectedUtilisateurGroupeVM(groupe, utilisateurBaseHeritage.Heritage));
                }
            }
        }
    }

    #endregion

    #region Properties

    public string Titre => titre;

    public string LibelleSuperieur => libelleSuperieur;

    public string LibelleInferieur => libelleInferieur;

    public bool IsAfficherGroupes => isAfficherGroupes;

    public ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> ListeDroits => listeDroits;
    public ObservableCollection<SelectedUtilisateurBaseVM> Destinataires => destinataires;

    public RechercheUtilisateurBaseVM RechercheUtilisateur => rechercheUtilisateur;
    public RechercheUtilisateurBaseVM RechercheGroupe => rechercheGroupe;

    public bool IsAfficheDroit => isAfficheDroit;
    public bool IsSelectionnePlusieurUtilisateurs => isSelectionnePlusieurUtilisateurs;

    public NommableValeurTraduisibleVM<EnumDroit> SelectedDroit
    {
        get => selectedDroit;
        set
        {
            // The setter notifies even when the same right is assigned again.
            selectedDroit = value;
            OnPropertyChanged(proprieteSelectedDroit);
        }
    }

    private ICommand ajouterUtilisateurCommand;

    public ICommand AjouterUtilisateurCommand =>
        ajouterUtilisateurCommand ?? (ajouterUtilisateurCommand = new DelegateCommand(AjouterUtilisateurSelectionne, PeutAjouterUtilisateur));

    private void AjouterUtilisateurSelectionne()
    {
        AjouterDestinataire(RechercheUtilisateur.SelectedUtilisateurFiltred);
    }

    private bool PeutAjouterUtilisateur()
    {
        return RechercheUtilisateur.SelectedUtilisateurFiltred != null;
    }

    private ICommand ajouterGroupeCommand;

    public ICommand AjouterGroupeCommand =>
        ajouterGroupeCommand ?? (ajouterGroupeCommand = new DelegateCommand(AjouterGroupeSelectionne, PeutAjouterGroupe));

    private void AjouterGroupeSelectionne()
    {
        AjouterDestinataire(RechercheGroupe.SelectedUtilisateurFiltred);
    }

    private bool PeutAjouterGroupe()
    {
        return RechercheGroupe.SelectedUtilisateurFiltred != null;
    }

    private ICommand supprimerDestinataireCommand;

    public ICommand SupprimerDestinataireCommand =>
        supprimerDestinataireCommand ?? (supprimerDestinataireCommand = new DelegateCommand<SelectedUtilisateurBaseVM>(SupprimerDestinataire));

    private void SupprimerDestinataire(SelectedUtilisateurBaseVM e)
    {
        // ObservableCollection.Remove does nothing if the item is absent.
        Destinataires.Remove(e);
    }

    private ICommand okCommand;

    public ICommand OkCommand =>
        okCommand ?? (okCommand = new DelegateCommand(Valider));

    private void Valider()
    {
        // The second argument is true here and false in Annuler.
        WindowManager.CloseWindow(this, true, true);
    }

    private ICommand annulerCommand;

    public ICommand AnnulerCommand =>
        annulerCommand ?? (annulerCommand = new DelegateCommand(Annuler));

    private void Annuler()
    {
        WindowManager.CloseWindow(this, false, true);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Example in single-selection mode with recipients [A]: adding A returns early and leaves [A].
    /// Adding B clears the list and then adds B, giving [B]. In multi-selection mode, adding B
    /// gives [A, B].
    /// </summary>
    private void AjouterDestinataire(SelectedUtilisateurBaseVM e)
    {
        if (Destinataires.Any(f => f.Identifiant == e.Identifiant))
        {
            return;
        }

        if (!isSelectionnePlusieurUtilisateurs)
        {
            Destinataires.Clear();
        }

        if (e != null)
        {
            Destinataires.Add(e);
        }
    }

    #endregion
}
