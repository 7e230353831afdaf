/*
 * Window bound to a value fixer view model. The data context is assigned on first activation
 * rather than in the constructor, and later activations keep any context already set.
 */
#region

using GalroVik.RUI.Vue.Fenetres;
using System;
using System.CodeDom;
using System.Windows;

#endregion

namespace App.Views
{
	internal sealed partial class TreeSelectionWindow
	{
		private readonly ValueFixerVM valueFixerVM;

		public TreeSelectionWindow(ValueFixerVM buildVM)
		{
			valueFixerVM = buildVM;
			InitializeComponent();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			DataContext ??= valueFixerVM;
		}

		public override string NomUniquePourSizeForm => StringLookup.diy(-1113805944);
	}
}
