/*
 * Wires CellulesListView to a ReportVM's ListeChampsCellules for drag-and-drop of ChampReportVM
 * fields. The drop target and drag manager are created on the first DataContextChanged that
 * carries a ReportVM and are retargeted on later ones.
 */
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyKernel.RUI.Vue.Composants;
using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour Rapport.xaml
    /// </summary>
    internal sealed partial class CellsOptionsView : UserControl
    {
        /// <summary>
        /// This stays null until the first ReportVM context arrives, and its nullness decides
        /// between creating and retargeting.
        /// </summary>
        private DropOnListe _ListeChampsDrop;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> _ListeColonneChampsDragManager;

        public CellsOptionsView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.ParametreModificateurVueOngletMap_DataContextChanged;
            CellulesListView.SelectionChanged += Selecteur_SelectionChanged;
        }

        private static void Selecteur_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This only scrolls the selection into view; it does not move focus.
            var lv = (ListView) sender;
            lv.ScrollIntoView(lv.SelectedItem);
        }

        private MyBuilder.RUI.VueModele.ReportVM DataContextReport => this.DataContext as MyBuilder.RUI.VueModele.ReportVM;

        /// <summary>
        /// Null contexts and non-ReportVM contexts are ignored, so the previous wiring stays in
        /// place.
        /// </summary>
        private void ParametreModificateurVueOngletMap_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContextReport == null)
                return;

            if (this._ListeChampsDrop == null)
            {
                // Drops onto this list are tagged EnumFonction.Cellule.
                this._ListeChampsDrop = new DropOnListe(DataContextReport, EnumFonction.Cellule, DataContextReport.ListeChampsCellules);

                new DropItemsControlManager<ListViewItem>(CellulesListView, this._ListeChampsDrop);
                this._ListeColonneChampsDragManager = FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(CellulesListView, DataContextReport, EnumComposant.ListView);
            }
            else
            {
                // The existing drop target and drag manager are pointed at the new report and its
                // cell collection, instead of creating duplicates on the same ListView.
                this._ListeChampsDrop.SetReport(DataContextReport);
                this._ListeChampsDrop.SetListeChamps(DataContextReport.ListeChampsCellules);
                this._ListeColonneChampsDragManager.Draggable = DataContextReport;
            }
        }

        /// <summary>
        /// Mouse-down clears the report's selection. This assumes the context is a ReportVM.
        /// </summary>
        private void ListeChamp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DataContextReport.DeselectionnerTout(true);
        }
    }
}
