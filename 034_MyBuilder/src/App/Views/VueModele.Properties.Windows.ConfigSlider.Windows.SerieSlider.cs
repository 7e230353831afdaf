/*
 * On each DataContext change, sets up drag handling for SurchargeSerieVM items and a drop manager
 * on SeriesListView. Both receive the DataContext cast to ProprieteGraphiqueDC, which is null for
 * any other type.
 */
namespace App.Views
{
    using global::MyBuilder.RUI.VueModele;
    using global::GalroVik.RUI.Composant;
    using MyKernel.RUI.Vue.Composants;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using System.Windows;
    using System.Windows.Controls;

    internal partial class SeriesOverridePanel
    {
        public SeriesOverridePanel()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.SeriesOverridePanel_DataContextChanged;
        }

        private void SeriesOverridePanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs again on every data context change, creating new managers for the same list
            // view each time.
            FabriqueDragManager.Create<SurchargeSerieVM>(this.SeriesListView, DataContext as ProprieteGraphiqueDC, EnumComposant.ListView);
            new DropItemsControlManager<ListViewItem>(this.SeriesListView, DataContext as ProprieteGraphiqueDC );
        }
    }
}
