using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;
using GalroVik.RUI.Composant;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views
{
	internal sealed class FieldListControl : UserControl, IComponentConnector
	{
		private DropOnListe _dropOnListe;

		private DragManager<ChampReportVM> _dragManager;

		internal Grid RootGrid;

		internal MrListView ChampList;

		internal TextBoxFiligrane FilterTextBox;

		internal CheckBox OptionCheckOne;

		internal TextBoxFiligrane SecondFilterTextBox;

		internal CheckBox OptionCheckTwo;

		internal CheckBox OptionCheckThree;

		internal CheckBox OptionCheckFour;

		private bool _contentLoaded;

		public FieldListControl()
		{
			InitializeComponent();
			DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
			ChampList.SelectionChanged += OnChampListSelectionChanged;
		}

		private static void OnChampListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListView listView = (ListView)sender;
			listView.ScrollIntoView(listView.SelectedItem);
		}

		private ReportVM GetReport()
		{
			return base.DataContext as ReportVM;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (GetReport() == null)
			{
				return;
			}
			if (_dropOnListe == null)
			{
				_dropOnListe = new DropOnListe(GetReport(), EnumFonction.ListeChampsInvite, GetReport().ListeChampsInvite);
				new DropItemsControlManager<ListViewItem>(ChampList, _dropOnListe);
				_dragManager = FabriqueDragManager.Create<ChampReportVM>(ChampList, GetReport(), EnumComposant.ListView);
			}
			else
			{
				_dropOnListe.SetReport(GetReport());
				_dropOnListe.SetListeChamps(GetReport().ListeChampsInvite);
				_dragManager.Draggable = GetReport();
			}
		}

		private void OnContainerPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			GetReport().DeselectionnerTout(true);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			System.Uri resourceLocator = new System.Uri(StringLookup.diy(-1113811424), System.UriKind.Relative);

			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					RootGrid = (Grid)target;
					break;
				case 2:
					((DragDropContainer)target).PreviewMouseRightButtonDown += new MouseButtonEventHandler(OnContainerPreviewMouseRightButtonDown);
					break;
				case 3:
					ChampList = (MrListView)target;
					break;
				case 4:
					FilterTextBox = (TextBoxFiligrane)target;
					break;
				case 5:
					OptionCheckOne = (CheckBox)target;
					break;
				case 6:
					SecondFilterTextBox = (TextBoxFiligrane)target;
					break;
				case 7:
					OptionCheckTwo = (CheckBox)target;
					break;
				case 8:
					OptionCheckThree = (CheckBox)target;
					break;
				case 9:
					OptionCheckFour = (CheckBox)target;
					break;
				default:
					_contentLoaded = true;
					break;
			}
		}
	}
}
