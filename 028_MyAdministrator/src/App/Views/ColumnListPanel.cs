/*
 * WPF user control whose constructor loads its layout from markup.
 */
namespace App.Views;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GalroVik.RUI.Composant;
using MyKernel.RUI.Vue.Composants;

internal sealed partial class ColumnListPanel : UserControl
{
	public ColumnListPanel()
	{
		// Named elements from the markup stay null until this runs.
		InitializeComponent();
	}
}
