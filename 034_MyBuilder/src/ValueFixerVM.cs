/*
 * View model for a dialog working on a report's row or column fields, chosen once by enLigne and
 * shown as a tree under a single open root node. Construction reads the report, its builder
 * preferences and model, and the hierarchical parent. It then fills the tree from the parent's
 * existing children or by a fresh Actualiser, with a wait cursor shown meanwhile. Commands are
 * created lazily on first read and route to methods that refresh, open, save, add, delete, move,
 * rename and sort nodes, or apply to or cancel on the parent. The title, the tree and both flags
 * raise a property change on each set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ValueFixerVM : VueModeleBaseDC
{
    #region Champ privé

    private readonly PreferenceBuilder preferenceBuilder;
    private readonly ReportExecutableBase report;
    private readonly IModeleSource source;
    /// <summary>
    /// Its Enfants count decides how the tree is first filled, and its AfficherOccurenceSansValeur
    /// seeds the flag of the same meaning below.
    /// </summary>
    private readonly TriFixerHierarchique parent;
    /// <summary>
    /// Row fields when built with enLigne true, column fields otherwise.
    /// </summary>
    private readonly IReadOnlyList<ChampReport> champs;
    /// <summary>
    /// Single selector created with an empty string and handed to the root node.
    /// </summary>
    private readonly SelecteurUnique<CommonArbreDC<string>> selectionSource;

    #endregion

    #region Constructeur

    /// <summary>
    /// Expects reportVM and parent to be non-null, since both are dereferenced before any check.
    /// </summary>
    internal ValueFixerVM(bool enLigne, ReportVM reportVM, TriFixerHierarchique parent)
    {
        this.report = reportVM.ObjetBinded;
        this.preferenceBuilder = reportVM.BuilderDC.Preference;
        this.parent = parent;
        this.champs = enLigne ? this.report.ChampLignes : this.report.ChampColonnes;
        this.source = this.report.Modele;
        this.selectionSource = new SelecteurUnique<CommonArbreDC<string>>(string.Empty);
        this.Arbre = new ObservableCollection<CommonArbreDC<string>>();
        CommonArbreDC<string> racine = new CommonArbreDC<string>(enLigne ? Traduction.rs_EnLigne : Traduction.rs_EnColonne, this.selectionSource)
        { IsOuvert = true };
        this.Arbre.Add(racine);
        // The dialog keeps its own copy; the setter of this property does not write back to
        // parent.
        this.AfficherLesOccurencesSansValeur = parent.AfficherOccurenceSansValeur;

        this.Titre = enLigne ? Traduction.rs_FixerValeursEnLigne : Traduction.rs_FixerValeursEnColonne;

        // The finally block resets the cursor even when initialisation throws.
        try
        {
            GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
            // A parent that already has children is loaded from them; an empty one triggers a full
            // Actualiser.
            if (parent.Enfants.Count > 0)
            {
                this.InitialiserDepuisEnfant();
            }
            else
            {
                this.Actualiser();
            }
        }
        finally
        {
            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
        }
    }
    #endregion

    #region Implémentation des propriétés

    #region Titre
    public string Titre
    {
        get
        {
            return this.titre;
        }
        private set
        {
            this.titre = value;
            this.OnPropertyChanged(TitrePropertyName);
        }
    }

    private string titre;
    /// <summary>
    /// Resolved once per type from the lambda, so the notified name follows the property.
    /// </summary>
    private static readonly string TitrePropertyName = ReflexionHelper<ValueFixerVM>.GetNomMembreAvecAjout(p => p.Titre);
    #endregion

    #region RafraichirCommand

    public ICommand RafraichirCommand
    {
        get
        {
            // Built on first read and cached, so every binding gets the same command instance;
            // Actualiser has no can-execute check.
            return this.rafraichirCommand ??
                (this.rafraichirCommand = new DelegateCommand(this.Actualiser));
        }
    }

    private ICommand rafraichirCommand;
    #endregion

    #region OuvrirCommand
    public ICommand OuvrirCommand
    {
        get
        {
            return this.ouvrirCommand ??
                (this.ouvrirCommand = new DelegateCommand(this.Ouvrir));
        }
    }

    private ICommand ouvrirCommand;

    #endregion

    #region EnregistrerCommand
    public ICommand EnregistrerCommand
    {
        get
        {
            return this.enregistrerCommand ??
                (this.enregistrerCommand = new DelegateCommand(this.Enregistrer));
        }
    }

    private ICommand enregistrerCommand;
    #endregion

    #region AjoutCommand
    public ICommand AjoutCommand
    {
        get
        {
            return this.ajoutCommand ??
                (this.ajoutCommand = new DelegateCommand(this.Ajout, this.CanAjout));
        }
    }

    private ICommand ajoutCommand;
    #endregion

    #region SuppressionCommand
    public ICommand SuppressionCommand
    {
        get
        {
            // Takes the tree node as parameter, and CanSuppression decides from that node whether
            // deletion is allowed.
            return this.suppressionCommand ??
                (this.suppressionCommand =
                new DelegateCommand<CommonArbreDC<string>>(this.Supprimer, this.CanSuppression));
        }
    }

    private ICommand suppressionCommand;
    #endregion

    #region MonterCommand
    public ICommand MonterCommand
    {
        get
        {
            return this.monterCommand ??
                (this.monterCommand = new DelegateCommand(this.Monter, this.CanMonter));
        }
    }


    private ICommand monterCommand;
    #endregion

    #region DescendreCommand
    public ICommand DescendreCommand
    {
        get
        {
            return this.descendreCommand ??
                (this.descendreCommand = new DelegateCommand(this.Descendre, this.CanDescendre));
        }
    }



    private ICommand descendreCommand;
    #endregion

    #region RenommerCommand
    public ICommand RenommerCommand
    {
        get
        {
            // Reuses CanSuppression, so renaming is possible exactly when deleting the same node
            // is.
            return this.renommerCommand ??
                (this.renommerCommand =
                new DelegateCommand<CommonArbreDC<string>>(this.Renommer, this.CanSuppression));
        }
    }

    private ICommand renommerCommand;
    #endregion

    #region CroissantCommand
    public ICommand CroissantCommand
    {
        get
        {
            // Ascending and descending sorts share CanEdition as their guard.
            return this.croissantCommand ??
                (this.croissantCommand =
                new DelegateCommand<CommonArbreDC<string>>(this.Croissant, this.CanEdition));
        }
    }

    private ICommand croissantCommand;
    #endregion

    #region DecroissantCommand
    public ICommand DecroissantCommand
    {
        get
        {
            return this.decroissantCommand ??
                (this.decroissantCommand =
                new DelegateCommand<CommonArbreDC<string>>(this.Decroissant, this.CanEdition));
        }
    }

    private ICommand decroissantCommand;
    #endregion

    #region OkCommand
    public ICommand OkCommand
    {
        get
        {
            // OK and cancel call AppliquerParent and AnnulerPArent, and neither command has a
            // guard.
            return this.okCommand ??
                (this.okCommand = new DelegateCommand(this.AppliquerParent));
        }
    }

    private ICommand okCommand;
    #endregion

    #region AnnulerCommand
    public ICommand AnnulerCommand
    {
        get
        {
            return this.annulerCommand ??
                (this.annulerCommand = new DelegateCommand(this.AnnulerPArent));
        }
    }

    private ICommand annulerCommand;
    #endregion

    #region Arbre
    public ObservableCollection<CommonArbreDC<string>> Arbre
    {
        get
        {
            return this.arbre;
        }
        // Only this class replaces the collection, and each replacement raises a change so bound
        // views pick up the new instance.
        private set
        {
            this.arbre = value;
            this.OnPropertyChanged(ArbrePropertyName);
        }
    }

    private ObservableCollection<CommonArbreDC<string>> arbre;
    private static readonly string ArbrePropertyName = ReflexionHelper<ValueFixerVM>.GetNomMembreAvecAjout(p => p.Arbre);
    #endregion

    #region AfficherLesOccurencesSansValeur

    public bool AfficherLesOccurencesSansValeur
    {
        get
        {
            return this.afficherLesOccurencesSansValeur;
        }
        // Raises a change on every set, even when the value is unchanged.
        set
        {
            this.afficherLesOccurencesSansValeur = value;
            this.OnPropertyChanged(AfficherLesOccurencesSansValeurPropertyName);
        }
    }

    private bool afficherLesOccurencesSansValeur;
    private static readonly string AfficherLesOccurencesSansValeurPropertyName = ReflexionHelper<ValueFixerVM>.GetNomMembreAvecAjout(p => p.AfficherLesOccurencesSansValeur);

    #endregion

    #region IsPrendreEnCompteFiltrePourActualiser

    public bool IsPrendreEnCompteFiltrePourActualiser
    {
        get
        {
            return this.isPrendreEnCompteFiltrePourActualiser;
        }
        set
        {
            this.isPrendreEnCompteFiltrePourActualiser = value;
            this.OnPropertyChanged(IsPrendreEnCompteFiltrePourActualiserPropertyName);
        }
    }

    /// <summary>
    /// Starts true for each new dialog; unlike the flag above, it is not taken from parent.
    /// </summary>
    private bool isPrendreEnCompteFiltrePourActualiser = true;

    private static readonly string IsPrendreEnCompteFiltrePourActualiserPropertyName = ReflexionHelper<ValueFixerVM>.GetNomMembreAvecAjout(p => p.IsPrendreEnCompteFiltrePourActualiser);


    #endregion

    #endregion
}
