/*
 * Wires four ListViews to drag-and-drop of ChampReportVM fields for a ReportCenterVM: the lines
 * list and three indicator lists (choropleth, marker and tooltip). The drop targets and drag
 * managers are built together on the first DataContextChanged that carries a ReportCenterVM. Later
 * context changes retarget those same objects through SetReport, SetListeChamps and Draggable
 * instead of creating new ones. When an item is selected in any of the lists, it is scrolled into
 * view and its container gets focus. A mouse-down on a field list clears the report's selection.
 */
using MyBuilder.RUI.VueModele.DragAndDrop;
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyPage.RUI.Vue.Interfaces;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using DependencyPropertyChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour ParametreModificateurVueOngletReport.xaml
    /// </summary>
    internal sealed partial class ReportCenterFieldsView : UserControl
    {
        /// <summary>
        /// These are drag sources created in the first DataContextChanged. By their creation, this
        /// one drags from LignesListView, and the next three drag from ChoroplethListView,
        /// MarqueurListView and InfobulleListView, in that order.
        /// </summary>
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> _ListeColonneChampsDragManager;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> _ListeLigneChampsDragManager;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> _ListeIndicateursChoroplethesDragManager;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> _ListeIndicateursMarqueursDragManager;
        /// <summary>
        /// These are drop targets, one per list, each bound to the report, a function and the field
        /// collection that receives drops. They stay null until a ReportCenterVM context arrives.
        /// </summary>
        private DropOnListe _ListeLignesDrop;
        private DropOnListe _ListeIndicateursChoroplethesDrop;
        private DropOnListe _ListeIndicateursMarqueursDrop;
        private DropOnListe _ListeIndicateursInfobullesDrop;

        /// <summary>
        /// Handlers are subscribed here, before any DataContext exists, so the first context
        /// assignment reaches the wiring code. All four lists share one selection handler.
        /// </summary>
        public ReportCenterFieldsView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.ParametreModificateurVueOngletReport_DataContextChanged;
            LignesListView.SelectionChanged += Selecteur_SelectionChanged;
            ChoroplethListView.SelectionChanged += Selecteur_SelectionChanged;
            MarqueurListView.SelectionChanged += Selecteur_SelectionChanged;
            InfobulleListView.SelectionChanged += Selecteur_SelectionChanged;
        }

        /// <summary>
        /// This brings the newly selected item into view and then focuses its generated container.
        /// When ContainerFromItem finds no container for the item, focusing is skipped.
        /// </summary>
        private static void Selecteur_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lv = (ListView) sender;
            lv.ScrollIntoView(lv.SelectedItem);
            var container = lv.ItemContainerGenerator.ContainerFromItem(lv.SelectedItem) as System.Windows.FrameworkElement;
            if (container == null)
                return;
            FocusHelper.MyFocus(container);
        }

        /// <summary>
        /// This is null whenever the DataContext is missing or is not a ReportCenterVM, and each
        /// use reads it again.
        /// </summary>
        private MyPage.RUI.VueModele.ReportCenterVM DataContextReport => this.DataContext as MyPage.RUI.VueModele.ReportCenterVM;

        private void ParametreModificateurVueOngletReport_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null contexts and other context types are ignored, so the lists stay wired to the
            // previous report.
            if (DataContextReport == null)
                return;

            // _ListeLignesDrop acts as the flag for all eight objects, because they are only ever
            // created together.
            if (this._ListeLignesDrop == null)
            {
                // Drops on the lines list are tagged EnumFonction.Ligne, while the three indicator
                // lists use EnumFonction.Indicateur with their own field collections.
                this._ListeLignesDrop = new DropOnListe(DataContextReport, EnumFonction.Ligne, DataContextReport.ListeChampsLignes);
                this._ListeIndicateursChoroplethesDrop = new DropOnListe(DataContextReport, EnumFonction.Indicateur, DataContextReport.ListeChampsIndicateursChoroplethe);
                this._ListeIndicateursMarqueursDrop = new DropOnListe(DataContextReport, EnumFonction.Indicateur, DataContextReport.ListeChampsIndicateursMarqueur);
                this._ListeIndicateursInfobullesDrop = new DropOnListe(DataContextReport, EnumFonction.Indicateur, DataContextReport.ListeChampsIndicateursInfobulle);

                // Each ListView is registered as a drop target for its matching DropOnListe.
                new DropItemsControlManager<ListViewItem>(LignesListView, this._ListeLignesDrop);
                new DropItemsControlManager<ListViewItem>(ChoroplethListView, this._ListeIndicateursChoroplethesDrop);
                new DropItemsControlManager<ListViewItem>(MarqueurListView, this._ListeIndicateursMarqueursDrop);
                new DropItemsControlManager<ListViewItem>(InfobulleListView, this._ListeIndicateursInfobullesDrop);
                this._ListeColonneChampsDragManager = FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(LignesListView, DataContextReport, EnumComposant.ListView);
                this._ListeLigneChampsDragManager = FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(ChoroplethListView, DataContextReport, EnumComposant.ListView);
                this._ListeIndicateursChoroplethesDragManager = FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(MarqueurListView, DataContextReport, EnumComposant.ListView);
                this._ListeIndicateursMarqueursDragManager = FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(InfobulleListView, DataContextReport, EnumComposant.ListView);
            }
            else
            {
                // The existing objects are reused: each drop target receives the new report and
                // its matching field collection, and each drag manager's Draggable is pointed at
                // the new report. This avoids attaching duplicate handlers to the same ListViews.
                this._ListeLignesDrop.SetReport(DataContextReport);
                this._ListeLignesDrop.SetListeChamps(DataContextReport.ListeChampsLignes);
                this._ListeIndicateursChoroplethesDrop.SetReport(DataContextReport);
                this._ListeIndicateursChoroplethesDrop.SetListeChamps(DataContextReport.ListeChampsIndicateursChoroplethe);
                this._ListeIndicateursMarqueursDrop.SetReport(DataContextReport);
                this._ListeIndicateursMarqueursDrop.SetListeChamps(DataContextReport.ListeChampsIndicateursMarqueur);
                this._ListeIndicateursInfobullesDrop.SetReport(DataContextReport);
                this._ListeIndicateursInfobullesDrop.SetListeChamps(DataContextReport.ListeChampsIndicateursInfobulle);
                this._ListeColonneChampsDragManager.Draggable = DataContextReport;
                this._ListeLigneChampsDragManager.Draggable = DataContextReport;
                this._ListeIndicateursChoroplethesDragManager.Draggable = DataContextReport;
                this._ListeIndicateursMarqueursDragManager.Draggable = DataContextReport;
            }
        }

        /// <summary>
        /// Mouse-down on a field list clears the current report's selection. This relies on the
        /// DataContext being a ReportCenterVM at that moment.
        /// </summary>
        private void ListeChamp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DataContextReport.DeselectionnerTout(true);
        }
    }
}
