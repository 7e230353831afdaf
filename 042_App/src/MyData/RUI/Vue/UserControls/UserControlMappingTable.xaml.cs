/*
 * Code-behind that wires a mapping view's list views and filter tabs to the model-building view
 * model for drag and drop, zoom and printing. When the DataContext changes, the control caches the
 * view model and rechecks each join's field types. It then points a preview drop manager at the
 * source or the mapping list view, depending on IsModeleConso, and creates or rebinds the WHERE
 * and HAVING filter drop handlers. The view model's ZoomChange and ImpressionDemanded events are
 * answered by overloads that read a list view's scroll viewer and grid.
 */
using System.Windows;
using System.Windows.Controls;
using MyData.RUI.Vue.Events;
using MyData.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.UserControls;

namespace MyData.RUI.Vue.UserControls;

public sealed partial class UserControlMappingTable
{
    /// <summary>
    /// Null whenever the DataContext is not a ConstructionModeleVM, which makes the zoom handler
    /// return without touching the event.
    /// </summary>
    private ConstructionModeleVM? _viewModeleContext;

    public UserControlMappingTable()
    {
        InitializeComponent();
        DataContextChanged += UserControlMappingTable_DataContextChanged;
    }

    private DropManagerPreview<ListViewItem> _dropManagerBandeauChamps;
    private ChampDropHandler mFiltreWhereData;
    private ChampDropHandler mFiltreHavingData;
    /// <summary>
    /// Last valid tab index, starting at 0, used to restore the tab selection when it becomes -1.
    /// </summary>
    private int _selectedIndex;

    private void UserControlMappingTable_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        _viewModeleContext = DataContext as ConstructionModeleVM;
        if (_viewModeleContext != null)
        {
            _viewModeleContext.ZoomChange += UserControlMappingTable_DataContextChanged;
            _viewModeleContext.ImpressionDemanded += UserControlMappingTable_DataContextChanged;
            foreach (var jointure in _viewModeleContext.Jointures) jointure.InformationChampTypeDifferent.Verifier();
            // In the consolidated model the drop target is the source list view, otherwise the
            // mapping list view; both use the mapping list view's drag canvas for the preview.
            if (_viewModeleContext.IsModeleConso)
            {
                // The manager is built once, so a later DataContext swaps only the droppable
                // manager and keeps the target list view chosen the first time.
                if (_dropManagerBandeauChamps == null)
                    _dropManagerBandeauChamps = new DropManagerPreview<ListViewItem>(sourceListView,
                        _viewModeleContext.MyDroppableChampManager, mappingListView.GetDragCanvas().GetPreviewElement());
                else
                    _dropManagerBandeauChamps.SetDroppable(_viewModeleContext.MyDroppableChampManager);
            }
            else
            {
                if (_dropManagerBandeauChamps == null)
                {
                    _dropManagerBandeauChamps = new DropManagerPreview<ListViewItem>(mappingListView,
                        _viewModeleContext.MyDroppableChampManager, mappingListView.GetDragCanvas().GetPreviewElement());
                }
                else
                {
                    _dropManagerBandeauChamps.SetDroppable(_viewModeleContext.MyDroppableChampManager);
                }
            }

            // The filter handlers must exist before the drop managers that use them, and they are
            // created only once; later view models just replace their model.
            if (mFiltreWhereData == null)
            {
                // il faut les instancier avant les drops
                mFiltreWhereData = new ChampDropHandler(_viewModeleContext.FiltreGestionWhereData);
                mFiltreHavingData = new ChampDropHandler(_viewModeleContext.FiltreGestionHavingData);

                // Each filter is reachable two ways, by dropping on its tab header or on its tree
                // view, and both paths share the same handler.
                new DropManager(whereTabItem, mFiltreWhereData);
                new DropManagerPreview<ListViewItem>(whereFilterControl.filtreTreeView,
                    mFiltreWhereData);

                new DropManager(havingTabItem, mFiltreHavingData);
                new DropManagerPreview<ListViewItem>(havingFilterControl.filtreTreeView,
                    mFiltreHavingData);
            }
            else
            {
                mFiltreWhereData.SetModele(_viewModeleContext.FiltreGestionWhereData);
                mFiltreHavingData.SetModele(_viewModeleContext.FiltreGestionHavingData);
            }
        }
    }

    /// <summary>
    /// For printing, the event receives the mapping list view's scroll viewer and grid, whatever
    /// the mode.
    /// </summary>
    private void UserControlMappingTable_DataContextChanged(object sender, ImpressionEventArgs e)
    {
        e.SetScrollViewer(mappingListView.GetPartScroll());
        e.SetGrid(mappingListView.GetPartGrille());
    }

    private void UserControlMappingTable_DataContextChanged(object sender, ZoomChangeEventArgs e)
    {
        if (_viewModeleContext == null)
            return;
        double viewPortHeight, actualHeight, viewportWidth, actualWidth;
        if (_viewModeleContext.IsModeleConso)
        {
            viewPortHeight = sourceListView.GetPartScroll().ViewportHeight;
            actualHeight = sourceListView.GetPartGrille().ActualHeight;
            viewportWidth = sourceListView.GetPartScroll().ViewportWidth;
            actualWidth = sourceListView.GetPartGrille().ActualWidth;
        }
        else
        {
            viewPortHeight = mappingListView.GetPartScroll().ViewportHeight;
            actualHeight = mappingListView.GetPartGrille().ActualHeight;
            viewportWidth = mappingListView.GetPartScroll().ViewportWidth;
            actualWidth = mappingListView.GetPartGrille().ActualWidth;
        }

        // Both zoom values are viewport-to-content ratios, the first taken from heights and the
        // second from widths; for example, a 400 high viewport over an 800 high grid gives a
        // previous zoom of 0.5.
        e.SetPreviousZoom(viewPortHeight / actualHeight);
        e.SetNewZoom(viewportWidth / actualWidth);
    }

    private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The joins' field types are compared again, as when a model is attached.
        foreach (var jointure in _viewModeleContext?.Jointures ?? Enumerable.Empty<JointureVM>()) jointure.InformationChampTypeDifferent.Verifier();

        if (sender is not TabControl tabControl) return;
        // When the selection falls to -1, the last known tab is selected again, so the control
        // never stays without a selected tab.
        if (tabControl.SelectedIndex == -1) tabControl.SelectedIndex = _selectedIndex;
        _selectedIndex = tabControl.SelectedIndex;
    }
}
