/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout on construction.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Views
{
	/// <summary>
	/// Logique d'interaction pour ListViewPanel.xaml
	/// </summary>
	internal sealed partial class ListViewPanel : UserControl, IComponentConnector
	{
		#region Initialisation
	
		public ListViewPanel()
		{
			// Builds the XAML-declared elements; without this call the control shows nothing.
			InitializeComponent();
		}

		#endregion
	}
}
