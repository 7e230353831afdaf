/*
 * Lets a field filter pick its operands from a model's fields, using a source list and a
 * destination list for each of two selectors. The second pair is labelled as the upper threshold.
 * Assigning a different Modele rebuilds all four lists with nothing selected. InitialiserChamps
 * can also rebuild them and reselect given fields by identifier. The labels of the first pair
 * depend on the parent's operator and are refreshed through UpdateLibelleListesChamps.
 */
using System.Collections.ObjectModel;
using MyCore.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;

internal sealed partial class FiltreChampModeleVM : FiltreChampBaseVM
{
    #region Constructeur
    internal FiltreChampModeleVM(ChampFiltreVM champFiltre, UndoRedoManager undoRedoManager) : base(champFiltre, undoRedoManager)
    {
        _champFiltre = champFiltre;
    }
    #endregion

    private readonly ChampFiltreVM _champFiltre;

    private static readonly string ListeChampsSourcesPropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.ListeChampsSources);
    private static readonly string LibelleChampsSources1PropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.LibelleChampsSources1);
    private static readonly string ListeChampsDestPropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.ListeChampsDest);
    private static readonly string LibelleChampsDestination1PropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.LibelleChampsDestination1);
    private static readonly string ListeChampsSources2PropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.ListeChampsSources2);
    private static readonly string ListeChampsDest2PropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.ListeChampsDest2);
    private static readonly string ModelePropertyName = ReflexionHelper<FiltreChampModeleVM>.GetNomMembreAvecAjout(vm => vm.Modele);

    private ObservableCollection<SelectedBaseVM<ChampBase>> _listeChampsSources;

    public ObservableCollection<SelectedBaseVM<ChampBase>> ListeChampsSources
    {
        get => _listeChampsSources;
        private set
        {
            _listeChampsSources = value;
            OnPropertyChanged(ListeChampsSourcesPropertyName);
        }
    }

    /// <summary>
    /// With a two-operand operator this label is the source label, a space and the low-threshold
    /// label; otherwise it is the plain source label.
    /// </summary>
    public string LibelleChampsSources1 => MyTranslation.FW.Traduction.rs_Source + (Parent.IsOperateur2Operandes ? " " + MyTranslation.FW.Traduction.rs_SeuilBas : string.Empty);

    private ObservableCollection<SelectedChampBaseVM> _listeChampsDest;

    public ObservableCollection<SelectedChampBaseVM> ListeChampsDest
    {
        get => _listeChampsDest;
        private set
        {
            _listeChampsDest = value;
            OnPropertyChanged(ListeChampsDestPropertyName);
        }
    }

    public string LibelleChampsDestination1 => MyTranslation.FW.Traduction.rs_Destination + (Parent.IsOperateur2Operandes ? " " + MyTranslation.FW.Traduction.rs_SeuilBas : string.Empty);

    private ObservableCollection<SelectedBaseVM<ChampBase>> _listeChampsSources2;

    public ObservableCollection<SelectedBaseVM<ChampBase>> ListeChampsSources2
    {
        get => _listeChampsSources2;
        private set
        {
            _listeChampsSources2 = value;
            OnPropertyChanged(ListeChampsSources2PropertyName);
        }
    }

    /// <summary>
    /// The second pair's labels always carry the high-threshold suffix, so they need no refresh
    /// when the operator changes.
    /// </summary>
    public string LibelleChampsSources2 => MyTranslation.FW.Traduction.rs_Source + " " + MyTranslation.FW.Traduction.rs_SeuilHaut;

    private ObservableCollection<SelectedChampBaseVM> _listeChampsDest2;

    public ObservableCollection<SelectedChampBaseVM> ListeChampsDest2
    {
        get => _listeChampsDest2;
        private set
        {
            _listeChampsDest2 = value;
            OnPropertyChanged(ListeChampsDest2PropertyName);
        }
    }

    public string LibelleChampsDestination2 => MyTranslation.FW.Traduction.rs_Destination + " " + MyTranslation.FW.Traduction.rs_SeuilHaut;

    private Modele _modele;

    public Modele Modele
    {
        get => _modele;
        set
        {
            // A new model rebuilds the lists before PropertyChanged is raised, so listeners
            // already see lists that match the new model. Passing nulls means no field is
            // reselected.
            if (_modele != value)
            {
                bool isChanged = _modele != value;
                _modele = value;
                if (isChanged)
                {
                    InitialiserChamps(null, null);
                }
                OnPropertyChanged(ModelePropertyName);
            }
        }
    }

    public override void InitialiserChamps(Champ selectedChamp1, Champ selectedChamp2)
    {
        // A null field becomes an empty identifier, which skips the reselection step below.
        string identifiantSelectedChamp1 = selectedChamp1?.Identifiant ?? string.Empty;
        string identifiantSelectedChamp2 = selectedChamp2?.Identifiant ?? string.Empty;

        // With no model, the lists are left as they were.
        if (Modele != null)
        {
            // Destination lists come straight from the model's destination fields, bound to the
            // given selector. Source lists start empty and are filled by ChargerSources.
            ListeChampsDest = MyKernel.RUI.VueModele.Helper.SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(Modele.ChampDestinations, SelecteurChamp1);
            ListeChampsSources = new ObservableCollection<SelectedBaseVM<ChampBase>>();
            ChargerSources(ListeChampsSources, SelecteurChamp1);

            ListeChampsDest2 = MyKernel.RUI.VueModele.Helper.SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(Modele.ChampDestinations, SelecteurChamp2);
            ListeChampsSources2 = new ObservableCollection<SelectedBaseVM<ChampBase>>();
            ChargerSources(ListeChampsSources2, SelecteurChamp2);

            if (!string.IsNullOrEmpty(identifiantSelectedChamp1))
            {
                // Sources are searched first, and a destination is used only when no source
                // matches the identifier.
                var s = GetSelectedItem(identifiantSelectedChamp1, ListeChampsSources)
                        ?? GetSelectedItem(identifiantSelectedChamp1, ListeChampsDest);
                if (s != null)
                {
                    // The item is flagged before its parents are opened. OuvrirParents receives
                    // the selector's SelectedItem cast to IElementBringIntoView, and the cast
                    // throws if that item does not implement the interface.
                    s.IsSelected = true;
                    _champFiltre.OuvrirParents((IElementBringIntoView)SelecteurChamp1.SelectedItem);
                }
            }
            if (!string.IsNullOrEmpty(identifiantSelectedChamp2))
            {
                var s = GetSelectedItem(identifiantSelectedChamp2, ListeChampsSources2)
                               ?? GetSelectedItem(identifiantSelectedChamp2, ListeChampsDest2);
                if (s != null)
                {
                    s.IsSelected = true;
                    _champFiltre.OuvrirParents((IElementBringIntoView)SelecteurChamp2.SelectedItem);
                }
            }
        }
    }

    public override void UpdateLibelleListesChamps()
    {
        // Only the two labels that depend on the operator are notified.
        OnPropertyChanged(LibelleChampsDestination1PropertyName);
        OnPropertyChanged(LibelleChampsSources1PropertyName);
    }
}
