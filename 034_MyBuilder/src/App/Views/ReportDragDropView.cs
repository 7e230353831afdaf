/*
 * Control that shows three lists of a ReportVM: cell fields, upper threshold and lower threshold.
 * Each list is both a drag source and a drop target for ChampReportVM items. This wiring is built
 * on the first DataContext change that yields a ReportVM. Later changes point the existing objects
 * at the new report. Selecting an item in any list scrolls it into view and focuses its container.
 */
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ReportDragDropView.xaml
    /// </summary>
    internal sealed partial class ReportDragDropView : UserControl
    {
        /// <summary>
        /// Kept as fields so their Draggable can be switched to a new report instead of creating
        /// new managers.
        /// </summary>
        private DragManager<ChampReportVM> dragManagerChampsCellule;
        private DragManager<ChampReportVM> dragManagerSeuilHaut;
        private DragManager<ChampReportVM> dragManagerSeuilBas;

        public ReportDragDropView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.CelluleReport_DataContextChanged;
            // One static handler serves all three lists; it works only from the sender.
            this.cellChampsListView.SelectionChanged += OnSelectionChanged;
            this.lowerThresholdListView.SelectionChanged += OnSelectionChanged;
            this.upperThresholdListView.SelectionChanged += OnSelectionChanged;
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var l = (ListView)sender;
            // The item is scrolled into view first, so its container can be found for the focus
            // step.
            l.ScrollIntoView(l.SelectedItem);
            // When no container exists for the selected item, the pattern fails and focus is left
            // unchanged.
            if (l.ItemContainerGenerator.ContainerFromItem(l.SelectedItem) is FrameworkElement f)
            {
                GalroVik.RUI.Helper.FocusHelper.MyFocus(f);
            }
        }

        /// <summary>
        /// Null whenever DataContext is missing or is not a ReportVM.
        /// </summary>
        private ReportVM ReportVM => this.DataContext as ReportVM;

        /// <summary>
        /// Each drop target ties the report to one EnumFonction and to the collection that dropped
        /// fields go into.
        /// </summary>
        private DropOnListe dropChamps;
        private DropOnListe dropSeuilHaut;
        private DropOnListe dropSeuilBas;

        private void CelluleReport_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-ReportVM context changes nothing, so the existing wiring keeps its
            // previous report.
            if (this.ReportVM == null)
            {
                return;
            }

            // All six objects are created together, so dropChamps alone tells whether the wiring
            // exists yet.
            if (this.dropChamps == null)
            {
                // Drop functions map Valeur to ListeChampsCellules, SeuilHaut to SeuilHaut and
                // SeuilBas to SeuilBas; each is paired with the list view of the same name.
                this.dropChamps = new DropOnListe(this.ReportVM, EnumFonction.Valeur, this.ReportVM.ListeChampsCellules);
                this.dropSeuilHaut = new DropOnListe(this.ReportVM, EnumFonction.SeuilHaut, this.ReportVM.SeuilHaut);
                this.dropSeuilBas = new DropOnListe(this.ReportVM, EnumFonction.SeuilBas, this.ReportVM.SeuilBas);

                var dropChampsSystem = new DropItemsControlManager<ListViewItem>(this.cellChampsListView, this.dropChamps);
                var dropSeuilHautSystem = new DropItemsControlManager<ListViewItem>(this.upperThresholdListView, this.dropSeuilHaut);
                var dropSeuilBasSysteme = new DropItemsControlManager<ListViewItem>(this.lowerThresholdListView, this.dropSeuilBas);

                // Every drag manager uses the whole ReportVM as its draggable source, not the list
                // it is attached to.
                this.dragManagerChampsCellule = FabriqueDragManager.Create<ChampReportVM>(this.cellChampsListView, this.ReportVM, EnumComposant.ListView);
                this.dragManagerSeuilHaut = FabriqueDragManager.Create<ChampReportVM>(this.upperThresholdListView, this.ReportVM, EnumComposant.ListView);
                this.dragManagerSeuilBas = FabriqueDragManager.Create<ChampReportVM>(this.lowerThresholdListView, this.ReportVM, EnumComposant.ListView);
            }
            else
            {
                // The report and its list are both replaced, because a new ReportVM brings its own
                // collections.
                this.dropChamps.SetReport(this.ReportVM);
                this.dropChamps.SetListeChamps(this.ReportVM.ListeChampsCellules);

                this.dropSeuilHaut.SetReport(this.ReportVM);
                this.dropSeuilHaut.SetListeChamps(this.ReportVM.SeuilHaut);

                this.dropSeuilBas.SetReport(this.ReportVM);
                this.dropSeuilBas.SetListeChamps(this.ReportVM.SeuilBas);

                // All three drag managers get the same new report, matching how they were created.
                this.dragManagerChampsCellule.Draggable = this.ReportVM;
                this.dragManagerSeuilHaut.Draggable = this.ReportVM;
                this.dragManagerSeuilBas.Draggable = this.ReportVM;
            }
        }

        private void GridCelluleReportView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-button press inside the grid clears every selection in the report, passing
            // true to DeselectionnerTout.
            this.ReportVM.DeselectionnerTout(true);
        }
    }
}
