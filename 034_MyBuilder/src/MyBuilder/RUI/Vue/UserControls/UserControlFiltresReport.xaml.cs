/*
 * Connects filter drops to the current ReportVM. It uses two DropOnFiltre targets, one for
 * ordinary filters and one for restrictions (flag true). Each target is registered both on a tab
 * item and on that tab's filter tree view.
 */
using System.Windows;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlFiltresReport.xaml
/// </summary>
public sealed partial class UserControlFiltresReport : System.Windows.Controls.UserControl
{
    DropOnFiltre? dropFiltre;
    DropOnFiltre? dropOnFiltreRestriction;

    public UserControlFiltresReport()
    {
        InitializeComponent();
        this.DataContextChanged += this.UserControlFiltre_DataContextChanged;
    }

    private void UserControlFiltre_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // A data context that is not a ReportVM is ignored, so existing targets keep their
        // previous report.
        if (this.ReportFinal is null)
        {
            return;
        }

        if (this.dropFiltre == null)
        {
            dropFiltre = new DropOnFiltre(this.ReportFinal!, false);
            this.dropOnFiltreRestriction = new DropOnFiltre(this.ReportFinal!, true);

            // The managers are not stored. Later reports reach them only through the shared
            // DropOnFiltre objects, whose Report is updated in the else branch.
            new DropManager(FirstTabItem, this.dropFiltre);
            new DropManagerPreview<System.Windows.Controls.ListViewItem>(FirstFilterManagement.filtreTreeView, dropFiltre);

            new DropManager(SecondTabItem, dropOnFiltreRestriction);
            new DropManagerPreview<System.Windows.Controls.ListViewItem>(SecondFilterManagement.filtreTreeView, dropOnFiltreRestriction);
        }
        else
        {
            this.dropFiltre.Report = this.ReportFinal!;
            this.dropOnFiltreRestriction!.Report = this.ReportFinal!;
        }
    }

    private ReportVM? ReportFinal => this.DataContext as ReportVM;
}
