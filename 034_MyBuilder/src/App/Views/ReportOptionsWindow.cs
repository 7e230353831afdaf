using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;

namespace App.Views
{
	internal sealed class ReportOptionsWindow : MyWindow, IComponentConnector
	{
		private readonly ReportPropertiesVM _viewModel;

		internal ReportOptionsWindow RootWindow;

		internal Grid RootGrid;

		internal TabControl ContentTabs;

		internal ToggleButton FilterToggle;

		private bool _contentLoaded;

		public ReportOptionsWindow(ReportPropertiesVM viewModel)
		{
			_viewModel = viewModel;
			InitializeComponent();
		}

		public override string NomUniquePourSizeForm
		{
			get
			{
				return StringLookup.diy(-1113805427);
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			if (base.DataContext == null)
			{
				base.DataContext = _viewModel;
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
			System.Uri resourceLocator = new System.Uri(StringLookup.diy(-1113805401), System.UriKind.Relative);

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
					RootWindow = (ReportOptionsWindow)target;
					return;
				case 2:
					RootGrid = (Grid)target;
					return;
				case 3:
					ContentTabs = (TabControl)target;
					return;
				case 4:
					FilterToggle = (ToggleButton)target;
					return;
			}
			_contentLoaded = true;
		}
	}

}
