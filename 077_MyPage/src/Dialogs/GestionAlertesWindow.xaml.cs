/*
 * Window for managing the alerts of one report field. It binds to a ChampReportAlertesDC, takes
 * its title from the field's name, and makes the alert list reorderable by drag and drop.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dialogs
{
    internal sealed partial class GestionAlertesWindow : MyWindow
    {
        public GestionAlertesWindow(ChampReportAlertesDC proprietesAlerteDC)
        {
            this.InitializeComponent();

            // Subscribed before DataContext is assigned so the assignment itself triggers the
            // drag-and-drop wiring.
            this.DataContextChanged += OnDataContextChanged;
            this.DataContext = proprietesAlerteDC;

            this.Title = string.Format(Traduction.rs_GestionAlertesSurIndicateurX, proprietesAlerteDC.ChampReportVM.Nom);
        }

        public override string NomUniquePourSizeForm => $"{this.GetType().FullName}";

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Drag and drop are wired again on each later DataContext change.
            FabriqueDragManager.Create<MyBuilder.RUI.VueModele.AlerteVM>(this.AlertesListView, this.DataContext as ChampReportAlertesDC, EnumComposant.ListView);

            _ = new DropItemsControlManager<ListViewItem>(this.AlertesListView, this.DataContext as ChampReportAlertesDC);
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the pressed row as soon as the button goes down.
            if (sender is ListViewItem item)
            {
                item.IsSelected = true;
            }
        }
    }
}
