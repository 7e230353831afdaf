/*
 * Handles the final-report panel, which is bound to a MultiReportDC. The three tree views for
 * relations, relation detail and report fields get drag managers on the first data context and are
 * pointed at the new context afterwards. Each mouse-down handler clears the selection of the two
 * tree views it does not belong to. It also clears the final report's selection, so a click in one
 * area drops the selection left in the others.
 */
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.UserControls;
using GalroVik.RUI.Helper;
using System.Windows;

namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlChampsReportFinal.xaml
/// </summary>
public sealed partial class UserControlChampsReportFinal : System.Windows.Controls.UserControl
{
    DragManager<IChampBaseComplementVM> dragChampsModele;
    DragManager<ILiaisonVM> dragRelations;
    DragManager<ILiaisonVM> dragRelationDetail;

    public UserControlChampsReportFinal()
    {
        InitializeComponent();
        DataContextChanged += UserControlChampsReportFinal_DataContextChanged;
    }

    private void UserControlChampsReportFinal_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // If any one manager is missing, all three are rebuilt together.
        if (dragChampsModele == null ||
            dragRelations == null ||
            dragRelationDetail == null)
        {
            dragChampsModele = FabriqueDragManager.Create<IChampBaseComplementVM>(ThirdTreeView, DataManager!);
            dragRelations = FabriqueDragManager.Create<ILiaisonVM>(FirstTreeView, DataManager!);
            dragRelationDetail = FabriqueDragManager.Create<ILiaisonVM>(SecondTreeView, DataManager!);
        }
        else
        {
            dragChampsModele.Draggable = DataManager!;
            dragRelations.Draggable = DataManager!;
            dragRelationDetail.Draggable = DataManager!;
        }
    }

    private MultiReportDC? DataManager => DataContext as MultiReportDC;
    /// <summary>
    /// This is null when the data context is not a MultiReportDC, but the handlers below use it
    /// with the null-forgiving operator.
    /// </summary>
    private ReportVM? ReportFinalVM => DataManager?.ReportFinalVM;

    private void DeselectionnerTout(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // FirstTreeView keeps its selection here; only the detail and field trees are cleared.
        SecondTreeView.UnselectAll();
        ThirdTreeView.UnselectAll();
        
        ReportFinalVM!.DeselectionnerTout(true);
    }

    private void Relations_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        FirstTreeView.UnselectAll();
        ThirdTreeView.UnselectAll();

        ReportFinalVM!.DeselectionnerTout(true);
    }

    private void ChampsReportFinal_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        FirstTreeView.UnselectAll();
        SecondTreeView.UnselectAll();

        // This handler passes false, while the other two pass true; ReportVM decides what the flag
        // changes.
        ReportFinalVM!.DeselectionnerTout(false);
    }

    private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        ScrollViewerHelper.PropagerPreviewMouseWheel(sender, e);
    }
}
