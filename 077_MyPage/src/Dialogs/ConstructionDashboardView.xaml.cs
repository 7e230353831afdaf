/*
 * Hosts the construction dashboard tab control and ties it to a ConstructionDashboardVM taken from
 * DataContext. Each DataContext change subscribes to the view model's InformationHtmlSelected
 * event. On the first change it creates the tab drag and drop managers, and on later changes it
 * repoints those same managers at the new view model. Mouse handlers select tabs on right click,
 * swallow presses on grids whose tab has block content, and forward double clicks to view-model
 * commands. The HTML editor text is refreshed from the current tab's information preview when the
 * view model raises its event or the information tab becomes selected.
 */
using GalroVik.RUI.Helper;
using GalroVik.RUI.Composant;
using MyPage.RUI.VueModele;
using DevExpress.Xpf.RichEdit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyKernel.RUI.Vue.DragAndDropManager;
using GalroVik.RUI.Vue.Helpers;
using System.Windows.Controls.Primitives;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for ConstructionDashboardView.xaml
	/// </summary>
	internal sealed partial class ConstructionDashboardView : UserControl
	{
		/// <summary>
		/// Created on the first DataContext change and reused afterwards; only its Draggable target
		/// is swapped.
		/// </summary>
		private DragManager<OngletVM> DraggerOnglet;
		private DropManager Dropper;

		public ConstructionDashboardView()
		{
			InitializeComponent();

			DataContextChanged += DragAndDrop_DataContextChanged;
		}

		/// <summary>
		/// Hard cast: a DataContext of another type throws InvalidCastException, while null passes
		/// through as null.
		/// </summary>
		private ConstructionDashboardVM OngletsGeres()
		{
			return (ConstructionDashboardVM)DataContext;
		}

		private void DragAndDrop_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The soft cast lets a null or foreign DataContext skip the subscription, but the code
			// below still calls OngletsGeres, which hard-casts.
			ConstructionDashboardVM projet = DataContext as ConstructionDashboardVM;
			if(projet != null)
				projet.InformationHtmlSelected += projet_InformationHtmlSelcted;

			// Managers are built once against OngletTabControl; later DataContext changes reuse
			// the same instances instead of constructing new ones.
			if (DraggerOnglet == null)
			{
				DraggerOnglet = FabriqueDragManager.Create<OngletVM>(this.OngletTabControl, OngletsGeres(), EnumComposant.ConstructionDashboard);
				Dropper = new DropItemsControlManager<TabItem>(this.OngletTabControl, OngletsGeres());
			}
			else
			{
				DraggerOnglet.Draggable = OngletsGeres();
				Dropper.SetDroppable(OngletsGeres());
			}
		}

		/// <summary>
		/// Makes the tab under the pointer current on a right press as well as on a left one.
		/// </summary>
		private void tsiOnglet_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			//clic droit
			if (e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Pressed)
				(sender as TabItem).IsSelected = true;
		}

		private void grdGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			//annuler les doubleclick sur du web
			var grdGrid = sender as GridBox;
			if (grdGrid != null)
			{
				var onglet = grdGrid.DataContext as OngletVM;
				// Only grids whose tab has block content are filtered; handling the preview press
				// stops it, and so any double click, unless the source lies under the
				// ItemsPresenter that ControlHelper.FindAncestor returns and that presenter is
				// named MonScrollWeb.
				if (onglet != null && onglet.HasBlocWithContent())
				{
					var src = e.OriginalSource as DependencyObject;
					var scroll = ControlHelper.FindAncestor<ItemsPresenter>(src);
					if (scroll == null || scroll.Name != "MonScrollWeb")
						e.Handled = true;
				}
			}
		}

		private void grdGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Checks CanExecute first, so the command runs only when the view model allows it.
			if ((DataContext as ConstructionDashboardVM).EditerReportOuTexteSinonInsererReportCommand.CanExecute(null))
				(DataContext as ConstructionDashboardVM).EditerReportOuTexteSinonInsererReportCommand.Execute(null);
		}

		private void projet_InformationHtmlSelcted(object sender, System.EventArgs e)
		{
			// Assumes DataContext is a ConstructionDashboardVM whose InformationHtmlOngletCourant
			// is not null.
			HtmlEditor.HtmlText = (DataContext as ConstructionDashboardVM).InformationHtmlOngletCourant.InformationHtmlPreview;
		}

		private void myTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			//uniquement lors du changement d'onglet
			if (e.AddedItems.Count > 0)
			{
				var tabitem = e.AddedItems[0] as TabItem;
				if (tabitem != null && tabitem.Name == "myTabInformation")
					projet_InformationHtmlSelcted(sender, e);
			}
		}

		/// <summary>
		/// Unlike the grid double click, this runs the command without checking CanExecute.
		/// </summary>
		private void richEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(DataContext as ConstructionDashboardVM).EditerDescriptionCommand.Execute(null);
		}

		/// <summary>
		/// Clearing the item links leaves the rich edit popup menu with no entries.
		/// </summary>
		private void richEdit_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
		{
			//suppression du menu contextuel
			e.Menu.ItemLinks.Clear();
		}
	}
}
