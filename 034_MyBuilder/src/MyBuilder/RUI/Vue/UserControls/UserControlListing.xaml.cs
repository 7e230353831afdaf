/*
 * Manages the listing's column list. A DropOnListe target and a drag manager are attached to
 * ChampListView, both tied to the current ReportVM and its ListeChampsListing. Changing the
 * selection scrolls to the chosen item and focuses its container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace MyBuilder.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlListing.xaml
/// </summary>
public sealed partial class UserControlListing : System.Windows.Controls.UserControl
{
    DropOnListe? dropListe;
    DragManager<ChampReportVM>? dragColonne;

    public UserControlListing()
    {
        InitializeComponent();
        DataContextChanged += UserControlListing_DataContextChanged;
        ChampListView.SelectionChanged += Listing_SelectionChanged;
    }

    private static void Listing_SelectionChanged(object? sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        ListView? lstDemo = sender as ListView;
        
        lstDemo?.ScrollIntoView(lstDemo.SelectedItem);
        
        // Focusing is skipped when the selected item has no generated container.
        if (lstDemo?.ItemContainerGenerator.ContainerFromItem(lstDemo.SelectedItem) is FrameworkElement container)
        {
            container.MyFocus();
        }
    }

    private ReportVM? ReportVM => DataContext as ReportVM;

    private void UserControlListing_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // A non-ReportVM context is ignored, so existing managers keep the previous report.
        if (ReportVM == null)
        {
            return;
        }

        if (dropListe == null)
        {
            // The report, FiltreSynchroniseListing and the listing's field list are passed at
            // creation. The else branch updates the report and field list through SetReport and
            // SetListeChamps.
            dropListe = new DropOnListe(ReportVM, EnumFonction.FiltreSynchroniseListing, ReportVM.ListeChampsListing);
            // Not kept in a field; later reports reach it only by updating dropListe.
            new DropItemsControlManager<ListViewItem>(ChampListView, dropListe);
            dragColonne = FabriqueDragManager.Create<ChampReportVM>(ChampListView, ReportVM, EnumComposant.Listing);
        }
        else
        {
            dropListe.SetReport(ReportVM);
            dropListe.SetListeChamps(ReportVM.ListeChampsListing);
            dragColonne!.Draggable = ReportVM;
        }
    }

    private void Grid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Right-clicking the grid clears the report's selection. This assumes the data context is
        // a ReportVM.
        ReportVM!.DeselectionnerTout(true);
    }
}
