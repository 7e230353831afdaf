/*
 * Code-behind for a user control that only builds the components declared in its markup.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace App.Views
{
	/// <summary>
	/// Logique d'interaction pour Pag_ChoisirUneSituation.xaml
	/// </summary>
	internal sealed partial class BindableUserControl : UserControl
	{
		#region Constructeurs

		public BindableUserControl()
		{
			InitializeComponent();
		}

		#endregion
	}
}
