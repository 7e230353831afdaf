/*
 * View model for a dialog that selects a field from a consolidation model's field selector. Each
 * bindable property raises change notification with a name computed once through ReflexionHelper.
 * Both a selector selection change and a new search text run SelecteurChampsVM_SelectionChanged.
 * The four commands are created lazily on first access.
 */
using App.Views;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using System.Collections.ObjectModel;
using System.Windows.Input;

internal sealed partial class SelectionChampDialogVM : VueModeleBaseDC
{
    private bool _IsValide;
    private ChampConso _ChampConso;
    private readonly ConstructionModeleConsoVM _CharActionAttribColVM;

    internal SelectionChampDialogVM(ConstructionModeleConsoVM charActionAttribColVM)
    {
        _CharActionAttribColVM = charActionAttribColVM;

        // The handler lambda captures this instance, so the selector keeps the dialog view model
        // reachable while it is subscribed.
        _CharActionAttribColVM.SelecteurChamps.SelectionChanged += (s, e) => SelecteurChampsVM_SelectionChanged();
    }

    #region boolean IsWindowEnabled
    /// <summary>
    /// Static, so the property name is computed once per type rather than on each notification.
    /// </summary>
    private static readonly string NomIsWindowEnabled = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.IsWindowEnabled);
    private bool _IsWindowEnabled;
    public bool IsWindowEnabled
    {
        get { return _IsWindowEnabled; }
        set
        {
            _IsWindowEnabled = value;
            OnPropertyChanged(NomIsWindowEnabled);
        }
    }
    #endregion
    #region string Titre
    private static readonly string NomTitre = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.Titre);
    private string _Titre;
    public string Titre
    {
        get { return _Titre; }
        // The title can only be changed from inside the class.
        private set
        {
            _Titre = value;
            OnPropertyChanged(NomTitre);
        }
    }
    #endregion
    #region string TexteRechercheChamp
    private static readonly string NomTexteRechercheChamp = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.TexteRechercheChamp);
    private string _TexteRechercheChamp;
    public string TexteRechercheChamp
    {
        get { return _TexteRechercheChamp; }
        set
        {
            _TexteRechercheChamp = value;
            // Setting the text re-runs the selection handler, then shows the tree only when the
            // text is null, empty or whitespace; typing "ab" hides it, clearing back to "" shows
            // it again.
            SelecteurChampsVM_SelectionChanged();
            IsAfficherArbre = string.IsNullOrWhiteSpace(value);
            OnPropertyChanged(NomTexteRechercheChamp);
        }
    }
    #endregion
    #region ChampDestinationVM ChampConsoVm
    private static readonly string NomChampConsoVm = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.ChampConsoVm);
    private ChampDestinationVM _ChampConsoVm;
    public ChampDestinationVM ChampConsoVm
    {
        get { return _ChampConsoVm; }
        set
        {
            _ChampConsoVm = value;
            OnPropertyChanged(NomChampConsoVm);
        }
    }
    #endregion
    #region ObservableCollection<TableViewModel> Items
    private static readonly string NomItems = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.Items);
    private ObservableCollection<TableViewModel> _Items;
    public ObservableCollection<TableViewModel> Items
    {
        get { return _Items; }
        private set
        {
            _Items = value;
            OnPropertyChanged(NomItems);
        }
    }
    #endregion
    #region ObservableCollection<TableViewModel> ItemsFiltred
    private static readonly string NomItemsFiltred = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.ItemsFiltred);
    private ObservableCollection<TableViewModel> _ItemsFiltred;
    public ObservableCollection<TableViewModel> ItemsFiltred
    {
        get { return _ItemsFiltred; }
        private set
        {
            _ItemsFiltred = value;
            OnPropertyChanged(NomItemsFiltred);
        }
    }
    #endregion
    #region bool IsAfficherArbre
    private static readonly string NomIsAfficherArbre = ReflexionHelper<SelectionChampDialogVM>.GetNomMembreAvecAjout(x => x.IsAfficherArbre);
    /// <summary>
    /// Starts true so the tree is shown before any search text is entered.
    /// </summary>
    private bool _IsAfficherArbre = true;
    public bool IsAfficherArbre
    {
        get { return _IsAfficherArbre; }
        set
        {
            _IsAfficherArbre = value;
            OnPropertyChanged(NomIsAfficherArbre);
        }
    }

    #endregion

    #region ICommand OkCommand
    private ICommand _OkCommand;
    public ICommand OkCommand
    {
        // The command is built on first read and the same instance is returned afterwards.
        get { return _OkCommand ?? (_OkCommand = new DelegateCommand(OkCommandExecuted)); }
    }
    #endregion
    #region ICommand AnnulerCommand
    private ICommand _AnnulerCommand;
    public ICommand AnnulerCommand
    {
        get { return _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(AnnulerCommandExecuted)); }
    }
    #endregion
    #region ICommand ReinitialiserTableCommand
    private ICommand _ReinitialiserTableCommand;
    public ICommand ReinitialiserTableCommand
    {
        // Generic command that passes the chosen TableViewModel to the overload of
        // SelecteurChampsVM_SelectionChanged taking a table.
        get { return _ReinitialiserTableCommand ?? (_ReinitialiserTableCommand = new DelegateCommand<TableViewModel>(SelecteurChampsVM_SelectionChanged)); }
    }
    #endregion
    #region ICommand ReinitialiserToutCommand
    private ICommand _ReinitialiserToutCommand;
    public ICommand ReinitialiserToutCommand
    {
        get { return _ReinitialiserToutCommand ?? (_ReinitialiserToutCommand = new DelegateCommand(ReinitialiserToutCommandExecuted)); }
    }
    #endregion
}
