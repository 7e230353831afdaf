/*
 * Binds six report field lists to a ReportCenterVM taken from DataContext, so fields can be
 * dragged out of and dropped into each list. On the first DataContext that is a ReportCenterVM, it
 * builds one DropOnListe per list, tagged with the EnumFonction that list accepts and holding the
 * matching field collection. It then wraps each DropOnListe in a DropItemsControlManager for its
 * ListView and creates one drag manager per list. Later contexts rebind those same objects to the
 * new view model and collections. Selecting an item in any list scrolls it into view and focuses
 * it, and a mouse-up on the control asks the view model to deselect everything.
 */
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using MyPage.RUI.VueModele;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using GalroVik.RUI.Helper;
using System.Windows;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for ReportCenterView.xaml
	/// </summary>
	internal sealed partial class ReportCenterView : UserControl
	{
		/// <summary>
		/// One drop target and one drag source per field list: rows accept Ligne fields, columns
		/// Colonne, and the three chart lists and the tooltip list Indicateur.
		/// </summary>
		private DropOnListe dropperLignes;
		private DropOnListe dropperColonnes;
		private DropOnListe dropperIndicGraphiques;
		private DropOnListe dropperIndicGraphiquesSec;
		private DropOnListe dropperIndicGraphiquesTer;
		private DropOnListe dropperInfobulle;

		/// <summary>
		/// Drag sources for the same six lists; each uses EnumComposant.Report and takes the whole
		/// ReportCenterVM as its Draggable, not the individual field list.
		/// </summary>
		private DragManager<ChampReportVM> draggerLignes;
		private DragManager<ChampReportVM> draggerColonnes;
		private DragManager<ChampReportVM> draggerIndicGraphiques;
		private DragManager<ChampReportVM> draggerIndicGraphiquesSec;
		private DragManager<ChampReportVM> draggerIndicGraphiquesTer;
		private DragManager<ChampReportVM> draggerInfobulle;

		public ReportCenterView()
		{
			InitializeComponent();
			DataContextChanged += ChoixChampsSelectionExportPage_DataContextChanged;
			// All six lists share one static handler, which works only from the sender it
			// receives.
			LinesListView.SelectionChanged += ListView_SelectionChanged;
			ColumnsListView.SelectionChanged += ListView_SelectionChanged;
			ChartListView.SelectionChanged += ListView_SelectionChanged;
			SecondaryChartListView.SelectionChanged += ListView_SelectionChanged;
			TertiaryChartListView.SelectionChanged += ListView_SelectionChanged;
			TooltipListView.SelectionChanged += ListView_SelectionChanged;
		}

		private void ChoixChampsSelectionExportPage_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// A null or non-ReportCenterVM context returns early and leaves the existing managers
			// bound to the previous view model.
			if (ReportCenter() == null) return;

			// All twelve manager fields are filled together in this branch, so testing
			// dropperLignes alone tells first binding from rebinding.
			if (dropperLignes == null)
			{
				dropperLignes = new DropOnListe(ReportCenter(), EnumFonction.Ligne, ReportCenter().ListeChampsLignes);
				dropperColonnes = new DropOnListe(ReportCenter(), EnumFonction.Colonne, ReportCenter().ListeChampsColonnes);
				dropperIndicGraphiques = new DropOnListe(ReportCenter(), EnumFonction.Indicateur, ReportCenter().ListeChampsIndicateursGraphiques);
				dropperIndicGraphiquesSec = new DropOnListe(ReportCenter(), EnumFonction.Indicateur, ReportCenter().ListeChampsIndicateursGraphiquesSecondaires);
				dropperIndicGraphiquesTer = new DropOnListe(ReportCenter(), EnumFonction.Indicateur, ReportCenter().ListeChampsIndicateursGraphiquesTertiaires);
				dropperInfobulle = new DropOnListe(ReportCenter(), EnumFonction.Indicateur, ReportCenter().ListeChampsIndicateursInfobulle);

				// These DropItemsControlManager instances are not stored; rebinding works by
				// updating the DropOnListe objects handed to them rather than by replacing those
				// objects.
				new DropItemsControlManager<ListViewItem>(this.LinesListView, dropperLignes);
				new DropItemsControlManager<ListViewItem>(this.ColumnsListView, dropperColonnes);
				new DropItemsControlManager<ListViewItem>(this.ChartListView, dropperIndicGraphiques);
				new DropItemsControlManager<ListViewItem>(this.SecondaryChartListView, dropperIndicGraphiquesSec);
				new DropItemsControlManager<ListViewItem>(this.TertiaryChartListView, dropperIndicGraphiquesTer);
				new DropItemsControlManager<ListViewItem>(this.TooltipListView, dropperInfobulle);

				draggerLignes = FabriqueDragManager.Create<ChampReportVM>(this.LinesListView, ReportCenter(), EnumComposant.Report);
				draggerColonnes = FabriqueDragManager.Create<ChampReportVM>(this.ColumnsListView, ReportCenter(), EnumComposant.Report);
				draggerIndicGraphiques = FabriqueDragManager.Create<ChampReportVM>(this.ChartListView, ReportCenter(), EnumComposant.Report);
				draggerIndicGraphiquesSec = FabriqueDragManager.Create<ChampReportVM>(this.SecondaryChartListView, ReportCenter(), EnumComposant.Report);
				draggerIndicGraphiquesTer = FabriqueDragManager.Create<ChampReportVM>(this.TertiaryChartListView, ReportCenter(), EnumComposant.Report);
				draggerInfobulle = FabriqueDragManager.Create<ChampReportVM>(this.TooltipListView, ReportCenter(), EnumComposant.Report);
			}
			else
			{
				// Both the report and the field collection are reset on each dropper; otherwise it
				// would keep pointing at the previous view model's collection.
				dropperLignes.SetReport(ReportCenter());
				dropperLignes.SetListeChamps(ReportCenter().ListeChampsLignes);
				dropperColonnes.SetReport(ReportCenter());
				dropperColonnes.SetListeChamps(ReportCenter().ListeChampsColonnes);
				dropperIndicGraphiques.SetReport(ReportCenter());
				dropperIndicGraphiques.SetListeChamps(ReportCenter().ListeChampsIndicateursGraphiques);
				dropperIndicGraphiquesSec.SetReport(ReportCenter());
				dropperIndicGraphiquesSec.SetListeChamps(ReportCenter().ListeChampsIndicateursGraphiquesSecondaires);
				dropperIndicGraphiquesTer.SetReport(ReportCenter());
				dropperIndicGraphiquesTer.SetListeChamps(ReportCenter().ListeChampsIndicateursGraphiquesTertiaires);
				dropperInfobulle.SetReport(ReportCenter());
				dropperInfobulle.SetListeChamps(ReportCenter().ListeChampsIndicateursInfobulle);

				draggerLignes.Draggable = ReportCenter();
				draggerColonnes.Draggable = ReportCenter();
				draggerIndicGraphiques.Draggable = ReportCenter();
				draggerIndicGraphiquesSec.Draggable = ReportCenter();
				draggerIndicGraphiquesTer.Draggable = ReportCenter();
				draggerInfobulle.Draggable = ReportCenter();
			}
		}

		/// <summary>
		/// ScrollIntoView runs first so that an item in a virtualized list can get a generated
		/// container; ContainerFromItem returns null when no container exists, and focus is then
		/// skipped.
		/// </summary>
		private static void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListView listeSender = (sender as ListView);
			listeSender.ScrollIntoView(listeSender.SelectedItem);
			var container = listeSender.ItemContainerGenerator.ContainerFromItem(listeSender.SelectedItem) as FrameworkElement;
			if (container != null)
				FocusHelper.MyFocus(container);
		}

		/// <summary>
		/// Soft cast: returns null for a missing or foreign DataContext, which only the
		/// DataContextChanged handler checks.
		/// </summary>
		private ReportCenterVM ReportCenter()
		{
			return DataContext as ReportCenterVM;
		}

		/// <summary>
		/// The call below is not guarded, so a mouse-up reaching the control while DataContext is
		/// not a ReportCenterVM throws NullReferenceException.
		/// </summary>
		private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
		{
			ReportCenter().DeselectionnerTout(true);
		}
	}
}
