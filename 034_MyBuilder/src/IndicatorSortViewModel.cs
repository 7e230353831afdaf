using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;

/// <summary>
/// Définition du tri pour un rapport
/// </summary>
internal sealed partial class IndicatorSortViewModel : TriBaseDC, IConteneurDraggable<SortIndicatorVM>, IConteneurDraggable, IConteneurDroppable<SortIndicatorVM>, IConteneurDroppable
{
    /// <summary>
    /// Le tri par indicateur
    /// </summary>
    private readonly TriSurIndicateur _triSurIndicateur;

    /// <summary>
    /// Champs parents
    /// </summary>
    private readonly ChampReportVM _champReportVM;

    /// <summary>
    /// Le rapport
    /// </summary>
    private readonly ReportVM _reportVM;

    /// <summary>
    /// Un Indicateur sélectionné
    /// </summary>
    private readonly SelecteurUnique<SortIndicatorVM> _selection;

    /// <summary>
    /// Collection view des Indicateurs
    /// </summary>
    private ICollectionView? _collectionView;

    /// <summary>
    /// Les champs du rapport du dimension
    /// </summary>
    private List<ChampReport>? _champsReport;

    /// <summary>
    /// La liste des SortIndicatorVM encapsulant les ItemTriIndicateur
    /// </summary>
    private readonly List<SortIndicatorVM> _itemTriIndicateurDC;

    /// <summary>
    /// Liste des Indicateurs
    /// </summary>
    private ObservableCollection<SortIndicatorVM> _Indicateurs;

    /// <summary>
    /// Nom du membre pour <see cref="Indicateurs"/>
    /// </summary>
    private static readonly string _INDICATEURS = ReflexionHelper<IndicatorSortViewModel>.GetNomMembreAvecAjout(e => e.Indicateurs);

    /// <summary>
    /// Commande pour actualiser
    /// </summary>
    private ICommand? _actualiserCommand;

    /// <summary>
    /// Commande pour monter un Indicateur
    /// </summary>
    private ICommand? _monterCommand;

    /// <summary>
    /// Commande pour descendre un Indicateur
    /// </summary>
    private ICommand? _descendreCommand;

    /// <summary>
    /// Commande pour ajouter un Indicateur
    /// </summary>
    private ICommand? _ajouterIndicateurCommand;

    /// <summary>
    /// Commande pour supprimer un Indicateur
    /// </summary>
    private ICommand? _supprimerIndicateurCommand;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="proprieteTri">La propriété pour le tri de premier niveau</param>
    /// <param name="triSurIndicateur">Le tri sur un Indicateur</param>
    /// <param name="champReportVM">Champs parent</param>
    /// <param name="reportVM">Le rapport sous forme de VM</param>
    public IndicatorSortViewModel(IProprieteTriDC proprieteTri, TriSurIndicateur triSurIndicateur, ChampReportVM champReportVM, ReportVM reportVM)
        : base(proprieteTri)
    {
        _triSurIndicateur = triSurIndicateur;
        _champReportVM = champReportVM;
        _reportVM = reportVM;
        // Empty selection key; the selector starts with nothing selected.
        _selection = new SelecteurUnique<SortIndicatorVM>(string.Empty);
        _itemTriIndicateurDC = new List<SortIndicatorVM>();

        // Runs after every field is assigned, since initialisation reads the sort, the field and
        // the report.
        InternalInit();
    }

    #region Proprietes
    /// <summary>
    /// La liste des Indicateurs
    /// </summary>
    public ObservableCollection<SortIndicatorVM> Indicateurs
    {
        // Non-null by assumption: InternalInit is expected to fill the list before the view binds
        // to it.
        get => _Indicateurs!;
        private set
        {
            _Indicateurs = value;
            OnPropertyChanged(_INDICATEURS);
        }
    }

    #region Commands
    /// <summary>
    /// Commande pour actualiser
    /// </summary>
    public ICommand ActualiserCommand
    {
        // Commands are created lazily on first access and then reused, so bindings always get the
        // same instance.
        get => _actualiserCommand ?? (_actualiserCommand = new DelegateCommand(Actualiser));
    }

    /// <summary>
    /// Permet de monter un Indicateur
    /// </summary>
    public ICommand MonterCommand
    {
        // Move up is enabled only while IsSelectedItemMontable allows it for the current
        // selection.
        get => _monterCommand ?? (_monterCommand = new DelegateCommand(Monter, IsSelectedItemMontable));
    }

    /// <summary>
    /// Permet de descendre un Indicateur
    /// </summary>
    public ICommand DescendreCommand
    {
        get => _descendreCommand ?? (_descendreCommand = new DelegateCommand(Descendre, IsSelectedItemDescendable));
    }

    /// <summary>
    /// Permet d'ajouter un Indicateur
    /// </summary>
    public ICommand AjouterIndicateurCommand
    {
        get => _ajouterIndicateurCommand ?? (_ajouterIndicateurCommand = new DelegateCommand(AjouterIndicateur, IsItemEditable));
    }

    /// <summary>
    /// Commande pour supprimer un Indicateur
    /// </summary>
    public ICommand SupprimerIndicateurCommand
    {
        // Delete takes the item as a command parameter rather than using the selector.
        get => _supprimerIndicateurCommand ?? (_supprimerIndicateurCommand = new DelegateCommand<object>(Supprimer));
    }
    #endregion

    /// <summary>
    /// La sélection d'un Indicateur
    /// </summary>
    public ISelecteur<SortIndicatorVM> Selecteur { get => _selection; }
    #endregion

    #region Methodes
    /// <inheritdoc />
    public void FinaliserDrag()
    {
        //Rien ici
    }

    /// <inheritdoc />
    public bool IsAllowDrag(object element)
    {
        // Only indicator items can leave this container; anything else is refused at drag start.
        return element is SortIndicatorVM;
    }

    /// <inheritdoc />
    public DragDropEffects IsAllowDrop(object element)
    {
        // The cast throws for any other type, so drops rely on IsAllowDrag having filtered the
        // element first.
        return IsAllowDrop((SortIndicatorVM)element);
    }

    /// <inheritdoc />
    public DragDropEffects IsAllowDrop(SortIndicatorVM element)
    {
        // Always a move, never a copy: items are reordered, not duplicated.
        return DragDropEffects.Move;
    }

    /// <inheritdoc />
    public void Dropper(object element, int lieuDrop, IConteneurDraggable conteneurDraggable)
    {
        Dropper((SortIndicatorVM)element, lieuDrop, conteneurDraggable);
    }

    /// <inheritdoc />
    public bool IsReceveurGroupe(object element)
    {
        // Indicators are never grouped, so no drop is treated as a drop onto a group.
        return false;
    }

    /// <inheritdoc />
    public void Dropper(SortIndicatorVM element, int lieuDrop, IConteneurDraggable conteneurDraggable)
    {
        int index = Indicateurs.IndexOf(element);

        // The drop position counts the dragged item still in place; moving down removes it first,
        // so the target shifts by one. Example: item at 1 dropped at slot 4 of 5 ends at index 3.
        if (index < lieuDrop)
        {
            lieuDrop--;
        }

        // Clamp into 0..Count-1 because ObservableCollection.Move throws outside that range.
        if (lieuDrop < 0)
        {
            lieuDrop = 0;
        }
        else if (lieuDrop >= Indicateurs.Count)
        {
            lieuDrop = Indicateurs.Count - 1;
        }

        Indicateurs.Move(index, lieuDrop);

        // The view is refreshed so any sort or filter reflects the new order.
        _collectionView?.Refresh();
    }
    #endregion
}
