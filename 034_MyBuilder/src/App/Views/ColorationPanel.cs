using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Helpers;
using MyKernel.RUI.Vue.Composants;

namespace App.Views
{
	internal sealed class ColorationPanel : UserControl, IComponentConnector
	{
		internal Grid RootGrid;

		internal ControlEditColorationSyntaxiqueFiligrane ColorationEditor;

		internal ReportFieldsView OptionsPanel;

		internal ReportDragListControl PreviewContainer;

		internal ScrollViewer ContentScroller;

		private bool _contentLoaded;

		public ColorationPanel()
		{
			InitializeComponent();
		}

		private ReportVM GetReport()
		{
			return base.DataContext as ReportVM;
		}

		private void OnRootPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(e.OriginalSource as DependencyObject) == null && ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject) == null && ControlHelper.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject) == null && ControlHelper.FindAncestor<Button>(e.OriginalSource as DependencyObject) == null)
			{
				GetReport()?.DeselectionnerTout(true);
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
			System.Uri resourceLocator = new System.Uri(StringLookup.diy(-1113806235), System.UriKind.Relative);

			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((ColorationPanel)target).PreviewMouseDown += new MouseButtonEventHandler(OnRootPreviewMouseDown);
					return;
				case 2:
					RootGrid = (Grid)target;
					return;
				case 3:
					ColorationEditor = (ControlEditColorationSyntaxiqueFiligrane)target;
					return;
				case 4:
					OptionsPanel = (ReportFieldsView)target;
					return;
				case 5:
					PreviewContainer = (ReportDragListControl)target;
					return;
				case 6:
					ContentScroller = (ScrollViewer)target;
					return;
			}
			_contentLoaded = true;
		}
	}
}
