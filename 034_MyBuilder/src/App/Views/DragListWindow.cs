/*
 * Window whose list view lets the user reorder SortOrderItemVM entries by drag and drop, with both
 * the drag and the drop side working on the same ChampListingOrderDC.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour DragListWindow.xaml
    /// </summary>
    internal sealed partial class DragListWindow : MyWindow
    {
        public DragListWindow(ChampListingOrderDC dataContext)
        {
            InitializeComponent();
            this.DataContext = dataContext;
            // Makes dragListView a drag source and a drop target; both need InitializeComponent to
            // have created the control, and both receive dataContext.
            FabriqueDragManager.Create<SortOrderItemVM>(this.dragListView, dataContext, EnumComposant.ListView);
            new DropItemsControlManager<ListViewItem>(this.dragListView, dataContext);
        }

        public override string NomUniquePourSizeForm
        {
            get { return "RapportDepuisCube"; }
        }
    }
}
