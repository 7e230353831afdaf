/*
 * Shows a cancellation window bound to a report execution view model. The close handler does not
 * close the window; it only flags the execution as cancel-requested. Only ForceClose actually
 * closes it, and only once.
 */
#region

using System.Windows;
using GalroVik.FW.Diagnostics;
using GalroVik.RUI.Vue.Fenetres;

#endregion

namespace App.Views
{
	internal sealed partial class CancellationWindow : MyWindow
	{
		#region Champs

		private static ReportExecutionVM executionCourante;
		private bool isFermetureForcee;

		#endregion

		#region Constructeurs

		public CancellationWindow(ReportExecutionVM executionVM)
		{
			InitializeComponent();
			executionCourante = executionVM;
			DataContext = executionVM;
			if (Diagnostics.IsDesactiverTopMost)
			{
				Topmost = false;
			}
		}

		#endregion

		#region Propriétés Surchargées

		public override string NomUniquePourSizeForm => StringLookup.diy(-1113802042);

		#endregion

		#region Méthodes

		protected override void CloseClick(object sender, RoutedEventArgs e)
		{
			executionCourante.IsAnnulationDemanded = true;
		}

		public void ForceClose()
		{
			if (!isFermetureForcee)
			{
				// Set before Close so a repeated or re-entrant call does nothing.
				isFermetureForcee = true;
				Close();
			}
		}

		#endregion
	}
}
