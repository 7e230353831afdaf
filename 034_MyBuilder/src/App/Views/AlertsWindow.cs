using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyBuilder.RUI.VueModele;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;

namespace App.Views
{
	internal sealed class AlertsWindow : MyWindow, IComponentConnector, IStyleConnector
	{
		internal AlertsWindow RootWindow;

		internal MrListView AlertsList;

		private bool _contentLoaded;

		internal AlertsWindow(ProprieteAlertesDC viewModel)
		{
			InitializeComponent();
			DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
			DataContext = viewModel;
			Title = string.Format(Traduction.rs_GestionAlertesSurIndicateurX, viewModel.ChampReportVM.Nom);
		}

		public override string NomUniquePourSizeForm
		{
			get
			{
				return StringLookup.diy(-1113801815);
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			FabriqueDragManager.Create<AlerteVM>(AlertsList, DataContext as ProprieteAlertesDC, EnumComposant.ListView);
			new DropItemsControlManager<ListViewItem>(AlertsList, DataContext as ProprieteAlertesDC);
		}

		private void OnItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			ListViewItem listViewItem = sender as ListViewItem;
			if (listViewItem != null)
			{
				listViewItem.IsSelected = true;
			}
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
			System.Uri resourceLocator = new System.Uri(StringLookup.diy(-1113801797), System.UriKind.Relative);

			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					this.RootWindow = (AlertsWindow)target;
					break;
				case 2:
					this.AlertsList = (MrListView)target;
					break;
				default:
					this._contentLoaded = true;
					break;
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 3)
			{
				EventSetter eventSetter = new EventSetter();
				eventSetter.Event = UIElement.PreviewMouseDownEvent;
				eventSetter.Handler = new MouseButtonEventHandler(OnItemPreviewMouseDown);
				((Style)target).Setters.Add(eventSetter);
			}
		}
	}

}
