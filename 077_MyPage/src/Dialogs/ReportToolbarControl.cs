/*
 * Toolbar control for a ReportVM. Its ListViewChamps is both a drop target, through a DropOnListe
 * bound to the report's ListeChampsListeDeroulante, and a drag source of ChampReportVM items. The
 * first non-null ReportVM DataContext creates these managers, and later changes re-point them at
 * the new report and field list. Selecting an item scrolls it into view, and a click on the
 * background deselects everything in the report.
 */
using MyBuilder.RUI.Vue.UserControls;
using MyBuilder.RUI.VueModele;
using MyPage.RUI.UserControls;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;

namespace Dialogs
{
    internal sealed partial class ReportToolbarControl : System.Windows.Controls.UserControl
    {
        private MyBuilder.RUI.VueModele.DragAndDrop.DropOnListe dropOnListe;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyBuilder.RUI.VueModele.ChampReportVM> dragManager;

        public ReportToolbarControl()
        {

            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            ListViewChamps.SelectionChanged += ListView_SelectionChanged;
        }


        private static void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = (ListView)sender;
            listView.ScrollIntoView(listView.SelectedItem);
        }

        private MyBuilder.RUI.VueModele.ReportVM GetReport()
            => DataContext as MyBuilder.RUI.VueModele.ReportVM;

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is null or not a ReportVM leaves the managers as they are.
            if (GetReport() == null)
            {
                return;
            }

            if (dropOnListe == null)
            {
                dropOnListe = new MyBuilder.RUI.VueModele.DragAndDrop.DropOnListe(GetReport(), MyBuilder.Engine.MyEnum.EnumFonction.Liste, GetReport().ListeChampsListeDeroulante);
                new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<ListViewItem>(ListViewChamps, dropOnListe);
                dragManager = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create<MyBuilder.RUI.VueModele.ChampReportVM>(ListViewChamps, GetReport(), MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.Report);
                return;
            }

            // Reuses the existing drop handler so no second drop manager is attached to the same
            // ListView.
            dropOnListe.SetReport(GetReport());
            dropOnListe.SetListeChamps(GetReport().ListeChampsListeDeroulante);
            dragManager.Draggable = GetReport();
        }

        private void Fond_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Needs a ReportVM DataContext; otherwise GetReport returns null and this call throws.
            GetReport().DeselectionnerTout(true);
        }
    }
}
