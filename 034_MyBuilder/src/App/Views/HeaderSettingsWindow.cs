using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
	internal sealed class HeaderSettingsWindow : MyWindow, IComponentConnector
	{
		private readonly FiltreReportVM2 _viewModel;

		internal TabControl MainTabs;

		internal FieldSelectionView HeaderEditor;

		internal TabControl SecondaryTabs;

		internal TextBlock ValueHeaderText;

		internal TextBlock LabelHeaderText;

		private bool _contentLoaded;

		internal HeaderSettingsWindow(FiltreReportVM2 viewModel)
		{
			InitializeComponent();
			_viewModel = viewModel;
			base.DataContext = _viewModel;
		}

		public override string NomUniquePourSizeForm
		{
			get
			{
				return StringLookup.diy(-1113808357);
			}
		}

		protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(sender, e);
			_viewModel.WorkerManager.LancerProcessusFermeture(e, this);
		}

		protected override void OnContentRendered(System.EventArgs e)
		{
			base.OnContentRendered(e);
			_viewModel.OnContentRendered();
		}

		private void OnValueHeaderPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.IsEnteteValeurDynamique = false;
			}
		}

		private void OnLabelHeaderPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.IsEnteteLibelleDynamique = false;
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
			System.Uri resourceLocator = new System.Uri(StringLookup.diy(-1113808333), System.UriKind.Relative);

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
					MainTabs = (TabControl)target;
					return;
				case 2:
					HeaderEditor = (FieldSelectionView)target;
					return;
				case 3:
					SecondaryTabs = (TabControl)target;
					return;
				case 4:
					ValueHeaderText = (TextBlock)target;
					return;
				case 5:
					((TextBox)target).PreviewKeyDown += new KeyEventHandler(OnLabelHeaderPreviewKeyDown);
					return;
				case 6:
					((TextBox)target).PreviewKeyDown += new KeyEventHandler(OnValueHeaderPreviewKeyDown);
					return;
				case 7:
					LabelHeaderText = (TextBlock)target;
					return;
			}
			_contentLoaded = true;
		}
	}

}
