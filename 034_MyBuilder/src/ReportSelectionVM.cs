using System.Collections;
using System.Windows;
using System.Windows.Input;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Vue modèle d'ouverture d'un modèle publié.
/// </summary>
internal sealed partial class ReportSelectionVM : VueModeleBaseDC, ISelectionAnnulable
{
    /// <summary>
    /// Vue modèle du rapport.
    /// </summary>
    private readonly ReportVM _reportVM;

    /// <summary>
    /// Indique si le choix du chemin est ouvert.
    /// </summary>
    private bool _isComboDossiersOpen = true;

    /// <summary>
    /// Nom de la propriété <see cref="IsComboDossiersOpen"/>
    /// </summary>
    private static readonly string _isComboDossiersOpenPropertyName;

    /// <summary>
    /// Nom de la propriété SelectedDossierPublied.
    /// </summary>
    private static readonly string _selectedDossierPubliedPropertyName;

    /// <summary>
    /// Indique si la combo boite de la fenêtre est ouverte
    /// </summary>
    private bool _isComboModelesOpen;

    private static readonly string _isComboModelesOpenPropertyName;
    private static readonly string _selectedModelePubliedVMPropertyName;
    private ICommand _closeCommand;

    /// <summary>
    /// Le constructeur statique.
    /// </summary>
    static ReportSelectionVM()
    {
        // Property names are resolved once per type so each setter raises PropertyChanged without
        // recomputing the name by reflection.
        _isComboDossiersOpenPropertyName = ReflexionHelper<ReportSelectionVM>.GetNomMembreAvecAjout(x => x.IsComboDossiersOpen);
        _selectedDossierPubliedPropertyName = ReflexionHelper<ReportSelectionVM>.GetNomMembreAvecAjout(x => x.SelectedDossierPublied);
        _isComboModelesOpenPropertyName = ReflexionHelper<ReportSelectionVM>.GetNomMembreAvecAjout(x => x.IsComboModelesOpen);
        _selectedModelePubliedVMPropertyName = ReflexionHelper<ReportSelectionVM>.GetNomMembreAvecAjout(x => x.SelectedModelePubliedVM);
    }

    /// <summary>
    /// Le constructeur.
    /// </summary>
    /// <param name="reportVM">Vue modèle du rapport.</param>
    internal ReportSelectionVM(ReportVM reportVM)
    {
        // The view model keeps no selection of its own and reads and writes the selected folder
        // and model through this report.
        this._reportVM = reportVM;
        // The field already starts true, but setting it through the property raises the
        // notification so the bound folder list opens when the window is shown.
        IsComboDossiersOpen = true;
    }

    /// <summary>
    /// Accesseur sur la vue modèle du rapport.
    /// </summary>
    public ReportVM ReportVM { get { return this._reportVM; } }

    /// <summary>
    /// Accesseur sur <see cref="IsComboDossiersOpen"/>
    /// </summary>
    public bool IsComboDossiersOpen
    {
        get { return this._isComboDossiersOpen; }
        set
        {
            this._isComboDossiersOpen = value;
            OnPropertyChanged(_isComboDossiersOpenPropertyName);
        }
    }

    /// <summary>
    /// Accesseur sur le dossier publié sélectionné.
    /// </summary>
    public DossierPubliedVM SelectedDossierPublied
    {
        // The value lives on the report view model, so a change made there is seen here too,
        // although no notification is raised from this class for it.
        get { return this.ReportVM.SelectedDossierPublied; }
        set
        {
            // The equality guard stops a repeated selection from closing the folder list and
            // reopening the model list again.
            if (value != this.SelectedDossierPublied)
            {
                this.ReportVM.SelectedDossierPublied = value;
                OnPropertyChanged(_selectedDossierPubliedPropertyName);
                // Choosing a folder moves the user on: the folder list closes and the model list
                // opens so the next pick follows straight away.
                this.IsComboDossiersOpen = false;
                IsComboModelesOpen = true;
            }
        }
    }

    /// <summary>
    /// Accesseur sur <see cref="IsComboModelesOpen"/>
    /// </summary>
    /// <example>
    /// Astuce permettant de forcer le focus lors de l'ouverture de la window.
    /// </example>
    public bool IsComboModelesOpen
    {
        get { return this._isComboModelesOpen; }
        set
        {
            // The notification is raised on every assignment, even with an unchanged value, so
            // setting it to true again still reaches the bound view.
            this._isComboModelesOpen = value;
            OnPropertyChanged(_isComboModelesOpenPropertyName);
        }
    }

    /// <summary>
    /// Accesseur sur le modèle publié sélectionné.
    /// </summary>
    public ModelePubliedVM SelectedModelePubliedVM
    {
        get { return this.ReportVM.SelectedModelePubliedVM; }
        set
        {
            // The guard raises the notification only when the report's selected model actually
            // changes.
            if (value != this.SelectedModelePubliedVM)
            {
                this.ReportVM.SelectedModelePubliedVM = value;
                OnPropertyChanged(_selectedModelePubliedVMPropertyName);
            }
        }
    }

    /// <summary>
    /// Accesseur sur <see cref="CloseCommand"/>.
    /// </summary>
    public ICommand CloseCommand { get { return this._closeCommand ?? (this._closeCommand = new DelegateCommand(ExecuteCloseCommand)); } }

    /// <summary>
    /// Permet d'annuler la sélection de source.
    /// </summary>
    /// <param name="list">La liste.</param>
    /// <returns>True si l'action est effectuée, sinon false.</returns>
    public bool IsAnnulerSelection(IList list)
    {
        // The decision is left to the report view model, which owns the selection.
        return this.ReportVM.IsAnnulerSelection(list);
    }
}
