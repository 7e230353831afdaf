namespace MyPage.RUI.VueModele
{
	public sealed partial class ProjetPageDC
	{
		/// <summary>
		/// Closes the project through the page (the action handed in at creation): the project is
		/// released on the server.
		/// </summary>
		private void ExecuterFermetureProjet(bool isModeleModified, bool isRetourAccueil, bool isDeconnexionForcee)
			=> fermerProjetAction(isModeleModified, isRetourAccueil, isDeconnexionForcee, true);

		/// <summary>
		/// On the window's closing, the report executions that the dashboard designer runs become
		/// the workers that the window waits for (or stops).
		/// </summary>
		internal void TransferertReportExecuter() {
			if(ConstructionDashboardVM?.GetBuilderPage() is BuilderPageDC builderPage) {
				pageDC.SetModuleMoteurLiaisonPbiEmbedded(builderPage.GetContexteExecution());
			}
		}
	}
}
