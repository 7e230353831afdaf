/*
 * Code-behind for a window, constructible only inside the assembly, that builds its components and
 * then binds to a report selection view model. Its size name comes from a string lookup.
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
	using GalroVik.FW.Annexe;

	#endregion

	/// <summary>
	/// Logique d'interaction pour Dlg_ReporterQuestionEnPlus.xaml
	/// </summary>
	internal sealed partial class ContextWindow2
	{
		#region Constructeurs

		internal ContextWindow2(ReportSelectionVM questionsMyBuilderVM)
		{
			InitializeComponent();
			DataContext = questionsMyBuilderVM;
		}

		#endregion

		#region Propriétés Surchargées

		public override string NomUniquePourSizeForm => StringLookup.diy(-1113807549);

		#endregion
	}
}
