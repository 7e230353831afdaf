/*
 * Lets reports in ReportListBox be dragged and dropped within a MultiReportDC, and selects a
 * report when its button is pressed. The managers are created on the first data context and get
 * the new context on later changes.
 */
using System.Windows;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlListeMultiReport.xaml
/// </summary>
public sealed partial class UserControlListeMultiReport : System.Windows.Controls.UserControl
{
    DragManager<ReportVM>? dragMultiReport;
    DropItemsControlManager<System.Windows.Controls.ListBoxItem>? dropManager;

    public UserControlListeMultiReport()
    {
        InitializeComponent();
        DataContextChanged += UserControlListeMultiReport_DataContextChanged;
    }

    private void UserControlListeMultiReport_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // The hard cast throws InvalidCastException when the context is some other non-null type.
        MultiReportDC dc = (MultiReportDC)DataContext;

        if (dragMultiReport == null)
        {
            dragMultiReport = FabriqueDragManager.Create<ReportVM>(ReportListBox, dc);
            dropManager = new DropItemsControlManager<System.Windows.Controls.ListBoxItem>(ReportListBox, dc);
        }
        else
        {
            dragMultiReport.Draggable = dc;
            dropManager!.SetDroppable(dc);
        }
    }

    private void Button_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        MultiReportDC multiReportDC = (MultiReportDC)DataContext;
        // The button's own DataContext is its list item's ReportVM, not this control's
        // MultiReportDC.
        ReportVM report = (ReportVM)((System.Windows.FrameworkElement)sender).DataContext;

        multiReportDC.SelectionnerReportEtRegenererLiaisons(report);
    }
}
