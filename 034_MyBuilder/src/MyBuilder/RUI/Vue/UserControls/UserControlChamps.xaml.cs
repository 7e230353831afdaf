/*
 * Sets up drag and drop for the field panel and keeps it pointed at the current ReportVM. On the
 * first data context change it creates drag managers for four tree views and a drop manager on
 * FirstTreeView. On later changes it hands the new report to those same managers instead of
 * creating new ones. The other handlers forward mouse-wheel scrolling, open or close the
 * complement expander, keep virtualized containers alive and clear the report's selection on a
 * click.
 */
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

namespace MyBuilder.RUI.Vue.UserControls;

[SuppressMessage("Interoperability", "CA1416:Valider la compatibilité de la plateforme", Justification = "<En attente>")]
public sealed partial class UserControlChamps : UserControl
{
    DragManager<IChampBaseComplementVM> dragChampsModele;
    DragManager<IChampBaseComplementVM> dragChampsPublicModele;
    DragManager<IChampBaseComplementVM> dragFavoris;
    DragManager<IChampBaseComplementVM> dragModele;
    DropItemsControlManager<ListViewItem> dropManager;

    public UserControlChamps()
    {
        InitializeComponent();
        DataContextChanged += UserControlChamps_DataContextChanged;
    }


    private ReportVM? ReportVM => (DataContext as ReportVM);

    private void UserControlChamps_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        ReportVM? report = this.ReportVM;

        // Only dragChampsModele is tested because this branch always assigns all five managers
        // together.
        if (dragChampsModele == null)
        {
            dragChampsModele = FabriqueDragManager.Create<IChampBaseComplementVM>(SecondTreeView, report!);
            dragChampsPublicModele = FabriqueDragManager.Create<IChampBaseComplementVM>(ThirdTreeView, report!);
            dragFavoris = FabriqueDragManager.Create<IChampBaseComplementVM>(FourthTreeView, report!);
            dragModele = FabriqueDragManager.Create<IChampBaseComplementVM>(FirstTreeView, report!);
            dropManager = new DropItemsControlManager<ListViewItem>(FirstTreeView, report!);
        }
        else
        {
            dragChampsModele.Draggable = report!;
            dragChampsPublicModele.Draggable = report!;
            dragFavoris.Draggable = report!;
            dragModele.Draggable = report!;
            dropManager.SetDroppable(report!);
        }
    }

    private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        ScrollViewerHelper.PropagerPreviewMouseWheel(sender, e);
    }

    private void Expander_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        ReportVM? report = ReportVM;

        if (report?.SelectedComplementModeleVM != null)
        {
            // The expander opens only when the selected complement has no favourite fields:
            // HasChampsFavoris false gives IsExpanded true, and true collapses it.
            ComplementExpander.IsExpanded = !report.SelectedComplementModeleVM.HasChampsFavoris;
        }
    }

    private void Multiple_CleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
    {
        // Cancelling the cleanup stops virtualization from discarding the containers of the list
        // this handler is attached to.
        e.Cancel = true;
    }

    private void DeselectionnerTout(object sender, MouseButtonEventArgs e)
    {
        ReportVM? report = this.ReportVM;

        // Does nothing when the data context is not a ReportVM.
        report?.DeselectionnerTout(true);
    }

}
