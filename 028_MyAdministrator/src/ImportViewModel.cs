/*
 * Holds the state shared by the view-models of a step-by-step import window: the chosen file path,
 * the loaded DataTable, a loading flag and message, the current step, the update-existing option
 * and the error count and text. Each setter raises a change notification whose name is computed
 * once into a static field through ReflexionHelper. Derived classes supply the window title, the
 * option's label and visibility, and the step advance that SuivantCommand runs. Only they can set
 * the data, loading and error properties, because those setters are protected.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using App.Views;
using Microsoft.Win32;
using MyCore.FW;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal abstract partial class ImportViewModel : ProprieteVueModeleDCBaseBase
{
    #region Constructeurs

    protected ImportViewModel()
    {
    }

    #endregion Constructeurs

    #region Propriétés lecture/écriture

    /// <summary>
    /// Derived classes fill or replace this collection, and ExemplesDonneeImport returns it as is;
    /// assigning the field raises no notification here.
    /// </summary>
    protected ObservableCollection<ColumnViewModel> importExamples;

    public ObservableCollection<ColumnViewModel> ExemplesDonneeImport => this.importExamples;

    /// <summary>
    /// It is computed once when the type is initialised and reused by every notification for this
    /// property.
    /// </summary>
    private static readonly string DonneesImportSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.DonneesImport);
    private DataTable mDonneesImport;

    public DataTable DonneesImport
    {
        get => this.mDonneesImport;
        protected set
        {
            // The notification is raised on every assignment, even when the value is unchanged.
            this.mDonneesImport = value;
            OnPropertyChanged(DonneesImportSelector);
        }
    }

    private static readonly string IsLoadingSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.IsLoading);
    private bool mIsLoading;

    public bool IsLoading
    {
        get => this.mIsLoading;
        protected set
        {
            this.mIsLoading = value;
            OnPropertyChanged(IsLoadingSelector);
        }
    }

    private static readonly string LoadingMessageSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.LoadingMessage);
    private string mLoadingMessage;

    public string LoadingMessage
    {
        get => this.mLoadingMessage;
        protected set
        {
            this.mLoadingMessage = value;
            OnPropertyChanged(LoadingMessageSelector);
        }
    }

    private static readonly string EtapeSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.Etape);
    private ImportMode mEtape;

    /// <summary>
    /// Unlike the data and loading properties, this setter is public, so the view can change the
    /// step as well.
    /// </summary>
    public ImportMode Etape
    {
        get => this.mEtape;
        set
        {
            this.mEtape = value;
            OnPropertyChanged(EtapeSelector);
        }
    }

    private static readonly string CheminFichierSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.CheminFichier);
    private static readonly string IsFichierSelectedSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.IsFichierSelected);
    private string mCheminFichier;

    public string CheminFichier
    {
        get => this.mCheminFichier;
        set
        {
            this.mCheminFichier = value;
            OnPropertyChanged(CheminFichierSelector);
            // IsFichierSelected has no setter of its own, so its notification is raised here
            // whenever the path it is derived from changes.
            OnPropertyChanged(IsFichierSelectedSelector);
        }
    }

    /// <summary>
    /// Null and empty paths both count as no file selected.
    /// </summary>
    public bool IsFichierSelected => !string.IsNullOrEmpty(this.CheminFichier);

    private static readonly string IsMettreAJourEntitesExistantesSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.IsMettreAJourEntitesExistantes);
    /// <summary>
    /// It starts true until the user or a derived class changes it.
    /// </summary>
    private bool mIsMettreAJourEntitesExistantes = true;

    public bool IsMettreAJourEntitesExistantes
    {
        get => this.mIsMettreAJourEntitesExistantes;
        set
        {
            this.mIsMettreAJourEntitesExistantes = value;
            OnPropertyChanged(IsMettreAJourEntitesExistantesSelector);
        }
    }

    public abstract string TitreFenetre { get; }

    public abstract string LibelleIsMettreAJourEntitesExistantes { get; }

    public abstract bool IsMettreAJourEntitesExistantesVisible { get; }

    private static readonly string IsOngletErreursSelectedSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.IsOngletErreursSelected);
    private bool mIsOngletErreursSelected;

    public bool IsOngletErreursSelected
    {
        get => this.mIsOngletErreursSelected;
        set
        {
            this.mIsOngletErreursSelected = value;
            OnPropertyChanged(IsOngletErreursSelectedSelector);
        }
    }

    private static readonly string CountErreursSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.CountErreurs);
    private int mCountErreurs;

    public int CountErreurs
    {
        get => this.mCountErreurs;
        protected set
        {
            this.mCountErreurs = value;
            OnPropertyChanged(CountErreursSelector);
        }
    }

    private static readonly string ErreursSelector = ReflexionHelper<ImportViewModel>.GetNomMembreAvecAjout(i => i.Erreurs);
    private string mErreurs;

    public string Erreurs
    {
        get => this.mErreurs;
        protected set
        {
            this.mErreurs = value;
            OnPropertyChanged(ErreursSelector);
        }
    }

    #endregion Propriétés lecture/écriture

    #region Propriétés Command

    private ICommand mAjouterFichierCommand;

    /// <summary>
    /// Each command is created on first read and then cached, so the view always binds to the same
    /// instance.
    /// </summary>
    public ICommand AjouterFichierCommand => this.mAjouterFichierCommand ??= new DelegateCommand(AjouterFichierCommandExecute);

    private ICommand mSuivantCommand;

    /// <summary>
    /// Its enabled state comes from SuivantCommandCanExecute, and executing it runs the derived
    /// class's MoveToNextStep.
    /// </summary>
    public ICommand SuivantCommand => this.mSuivantCommand ??= new DelegateCommand(MoveToNextStep, SuivantCommandCanExecute);

    private ICommand mRetourCommand;

    public ICommand RetourCommand => this.mRetourCommand ??= new DelegateCommand(RetourCommandExecute);

    protected abstract void MoveToNextStep();

    #endregion Propriétés Command
}
