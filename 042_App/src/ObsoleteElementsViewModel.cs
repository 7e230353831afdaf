/*
 * View model listing obsolete elements behind a single-selection selector. It offers impact and
 * dependency analysis commands whose labels switch between field and model wording depending on
 * the selected object. The selection-changed handler is attached in the constructor before the
 * source is initialised, so selection changes raised during that setup reach it. Commands are
 * created lazily with their own can-execute checks.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

internal sealed partial class ObsoleteElementsViewModel : VueModeleBaseDC
{
    #region Fields & Properties
    private readonly ProjetDataDC projetDataDC;
    private readonly SelecteurUnique<ElementObsoleteVM> selecteur;

    /// <summary>
    /// Resolved once per type so change notifications use the exact bound member names.
    /// </summary>
    private static readonly string nomListeSourcePourAnalyse = ReflexionHelper<ObsoleteElementsViewModel>.GetNomMembreAvecAjout(e => e.ListeSourcePourAnalyse);
    private static readonly string nomIsItemSelected = ReflexionHelper<ObsoleteElementsViewModel>.GetNomMembreAvecAjout(e => e.IsItemSelected);
    private static readonly string nomLibelleActionImpact = ReflexionHelper<ObsoleteElementsViewModel>.GetNomMembreAvecAjout(e => e.LibelleActionImpact);
    private static readonly string nomLibelleActionDependance = ReflexionHelper<ObsoleteElementsViewModel>.GetNomMembreAvecAjout(e => e.LibelleActionDependance);
    private static readonly string nomIsDropdownBoutonAnalyseOuvert = ReflexionHelper<ObsoleteElementsViewModel>.GetNomMembreAvecAjout(e => e.IsDropdownBoutonAnalyseOuvert);

    public ObservableCollection<ElementObsoleteVM> ListeSourcePourAnalyse
    {
        get => listeSource;
        // Replacing the whole collection raises a change so bindings move to the new instance.
        private set
        {
            listeSource = value;
            OnPropertyChanged(nomListeSourcePourAnalyse);
        }
    }
    private ObservableCollection<ElementObsoleteVM> listeSource;

    /// <summary>
    /// Computed on every read from the selector; nothing here raises its change notification.
    /// </summary>
    public bool IsItemSelected => selecteur.SelectedItem != null;
    /// <summary>
    /// Requires the list to be assigned, since Any on a null collection throws
    /// ArgumentNullException.
    /// </summary>
    public bool IsAucunElement => !ListeSourcePourAnalyse.Any();

    public string LibelleActionImpact
    {
        get
        {
            // A selected Champ gets the field wording; any other object, or no selection at all,
            // gets the model wording.
            if (selecteur.SelectedItem?.ObjetBinded is Champ champ)
            {
                return Traduction.rs_AnalyserImpactChamp;
            }
            else
            {
                return Traduction.rs_AnalyserImpactModele;
            }
        }
    }
    public string LibelleActionDependance
    {
        get
        {
            // Same rule as the impact label: field wording only for a Champ, model wording
            // otherwise.
            if (selecteur.SelectedItem?.ObjetBinded is Champ champ)
            {
                return Traduction.rs_AnalyserDependancesChamp;
            }
            else
            {
                return Traduction.rs_AnalyserDependancesModele;
            }
        }
    }

    public bool IsDropdownBoutonAnalyseOuvert
    {
        get => isDropdownBoutonAnalyseOuvert;
        set
        {
            isDropdownBoutonAnalyseOuvert = value;
            OnPropertyChanged(nomIsDropdownBoutonAnalyseOuvert);
        }
    }
    private bool isDropdownBoutonAnalyseOuvert = false;

    /// <summary>
    /// Built on first access and reused, so the can-execute delegate stays bound to this instance.
    /// </summary>
    public ICommand ImpactsCommand => impactCommand ??= new DelegateCommand(OnImpacts, OnCanImpact);
    private ICommand impactCommand;

    public ICommand DependancesCommand => dependanceCommand ??= new DelegateCommand(OnDependances, OnCanDependance);
    private ICommand dependanceCommand;
    #endregion

    #region Constructor
    internal ObsoleteElementsViewModel(ProjetDataDC projetDataDC)
    {
        this.projetDataDC = projetDataDC;
        // Selector created with an empty string argument before the handler below is attached.
        selecteur = new SelecteurUnique<ElementObsoleteVM>(string.Empty);
        selecteur.SelectionChanged += OnSelectionElementChanged;

        InitialisSource();
    }
    #endregion

}
