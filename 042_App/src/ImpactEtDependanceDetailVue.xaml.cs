/*
 * View model for an item's impact and dependency details. It exposes dashboard, diffusion and
 * workbook detail collections, the available periods and the selected tab. The constructor creates
 * the three detail collections and calls Initialiser with the item's type. It then fills the
 * periods and selects the first one; that assignment goes through the SelectedPeriode setter,
 * which calls Initialiser again without arguments. Any later period change re-runs Initialiser the
 * same way.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using App.Views;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

internal sealed partial class ImpactDependanceViewModel : ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// Property names computed once from the member expressions and passed to OnPropertyChanged.
    /// </summary>
    private static readonly string NomSelectedPeriode = ReflexionHelper<ImpactDependanceViewModel>.GetNomMembreAvecAjout<DateRangeOption>(vm => vm.SelectedPeriode);
    private static readonly string NomSelectedOngletIndex = ReflexionHelper<ImpactDependanceViewModel>.GetNomMembreSansAjout<int>(vm => vm.SelectedOngletIndex);

    private readonly ImpactItemViewModel _impactItem;

    public ObservableCollection<ImpactEtDependanceDetailTableauDeBordVM> DetailsTableauDeBord { get; }
    public ObservableCollection<ImpactEtDependanceDetailDiffusionVM> DetailsDiffusion { get; }
    public ObservableCollection<ImpactEtDependanceDetailClasseurVM> DetailsClasseur { get; }
    public ObservableCollection<DateRangeOption> Periodes { get; }

    private DateRangeOption _selectedPeriode;
    public DateRangeOption SelectedPeriode
    {
        get => _selectedPeriode;
        set
        {
            this._selectedPeriode = value;
            OnPropertyChanged(NomSelectedPeriode);
            // No comparison with the old value is made, so assigning the same period still
            // notifies and re-runs Initialiser.
            Initialiser();
        }
    }

    private int _selectedOngletIndex;
    public int SelectedOngletIndex
    {
        get => _selectedOngletIndex;
        set
        {
            this._selectedOngletIndex = value;
            OnPropertyChanged(NomSelectedOngletIndex);
        }
    }

    internal ImpactDependanceViewModel(ImpactItemViewModel impactItem)
    {
        _impactItem = impactItem;
        DetailsTableauDeBord = new ObservableCollection<ImpactEtDependanceDetailTableauDeBordVM>();
        DetailsDiffusion = new ObservableCollection<ImpactEtDependanceDetailDiffusionVM>();
        DetailsClasseur = new ObservableCollection<ImpactEtDependanceDetailClasseurVM>();
        // The detail collections exist before this first Initialiser call. Periodes is only filled
        // afterwards.
        Initialiser(_impactItem.ItemType);
        Periodes = new ObservableCollection<DateRangeOption>(DateRangeOption.GetAllPeriods());
        // First throws if GetAllPeriods returns no period.
        SelectedPeriode = Periodes.First();
    }

    protected override void Appliquer() { }

    private ICommand _fermerCommand;
    /// <summary>
    /// The command is created on first read and the same instance is returned afterwards.
    /// </summary>
    public ICommand FermerCommand => _fermerCommand ??= new DelegateCommand(ActionFermer);
}
