/*
 * Code-behind for a window that takes a sources dialog view model. It builds its components, then
 * makes that model its data context; its size name comes from a string lookup.
 */
using GalroVik.FW.Diagnostics;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
	#region

	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using MyTranslation.FW;
	using MyCore.FW.Helper;
	using MyTranslation.FW.Extension;
	using GalroVik.FW.Annexe;

	#endregion

	/// <summary>
	/// Logique d'interaction pour Dlg_NoterBuilder.xaml
	/// </summary>
	internal sealed partial class DataWindow
	{
		#region Constructeurs

		public DataWindow(SourcesDialogVM avisMyBuilderVM)
		{
			InitializeComponent();
			DataContext = avisMyBuilderVM;
		}

		#endregion

		#region Propriétés Surchargées

		public override string NomUniquePourSizeForm => StringLookup.diy(-1113807867);

		#endregion
	}
}
