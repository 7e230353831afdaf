/*
 * List of a report's break fields that wires drag and drop to whichever ReportVM becomes its data
 * context. The first report creates the drop target, the items drop manager and the drag manager.
 * Later reports retarget the existing drop target and drag manager instead of creating new ones.
 * Selecting an item scrolls it into view.
 */
namespace App.Views {

    using MyBuilder.Engine.MyEnum;
    using MyBuilder.RUI.VueModele;
    using MyBuilder.RUI.VueModele.DragAndDrop;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour ac_uc_AnalyseReportRuleLibre.xaml
    /// </summary>
    internal sealed partial class ReportFieldsView : UserControl
    {
        private DropOnListe dropSurListe;
        private DragManager<ChampReportVM> dragManager;


        /// <summary>
        /// Constructeur
        /// </summary>
        public ReportFieldsView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            this.FieldsListBox.SelectionChanged += OnFieldsSelectionChanged;
        }

        private static void OnFieldsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }

        private ReportVM GetReport() => DataContext as ReportVM;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-ReportVM context is ignored, so the drag and drop objects keep
            // pointing at the previous report.
            if (GetReport() is null)
            {
                return;
            }

            // dropSurListe also marks that setup has run: dragManager is assigned in the same
            // branch, so it is non-null whenever the else branch runs.
            if (dropSurListe is null)
            {
                dropSurListe = new DropOnListe(GetReport(), EnumFonction.Nouveau, GetReport().ListeChampsRuptures);
                _ = new DropItemsControlManager<ListViewItem>(FieldsListBox, dropSurListe);
                dragManager = FabriqueDragManager.Create<ChampReportVM>(FieldsListBox, GetReport(), EnumComposant.Report);
            }
            else
            {
                dropSurListe.SetReport(GetReport());
                dropSurListe.SetListeChamps(GetReport().ListeChampsRuptures);
                dragManager.Draggable = GetReport();
            }
        }
    }
}
