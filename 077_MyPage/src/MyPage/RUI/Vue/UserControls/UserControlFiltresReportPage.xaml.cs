/*
 * Sets up drag-and-drop on the standard and secondary filter tabs once a ReportVM becomes the
 * DataContext. Each tab gets one DropOnFiltre handler; the bool passed to it tells the two apart,
 * and later ReportVMs are passed on to these same handlers.
 */
using System.Windows;
using System.Windows.Controls;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyPage.RUI.Vue.UserControls;

public sealed partial class UserControlFiltresReportPage : UserControl
{
    private DropOnFiltre? _dropOnStandardFiltre;
    private DropOnFiltre? _dropOnSecondaryFiltre;

    public UserControlFiltresReportPage()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var reportVM = GetReportVM();
        // A DataContext that is not a ReportVM, including null, leaves the handlers pointing at
        // the previous report.
        if (reportVM is null)
        {
            return;
        }
        // Handlers and drop managers are built only for the first ReportVM; later DataContext
        // changes only swap the Report, so no extra managers are attached to the same controls.
        if (_dropOnStandardFiltre is null)
        {
            _dropOnStandardFiltre = new DropOnFiltre(reportVM, false);
            _dropOnSecondaryFiltre = new DropOnFiltre(reportVM, true);
            new DropManager(standardTabItem, _dropOnStandardFiltre);
            new DropManagerPreview<ListViewItem>(standardFiltreManager.filtreTreeView, _dropOnStandardFiltre);
            new DropManager(secondaryTabItem, _dropOnSecondaryFiltre);
            new DropManagerPreview<ListViewItem>(secondaryFiltreManager.filtreTreeView, _dropOnSecondaryFiltre);
            return;
        }
        _dropOnStandardFiltre.Report = reportVM;
        // Both handlers are assigned together above, so the secondary one is non-null whenever the
        // standard one is.
        _dropOnSecondaryFiltre!.Report = reportVM;
    }

    private ReportVM? GetReportVM() => DataContext as ReportVM;
}
