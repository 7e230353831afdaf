/*
 * Runs AppHelper.MiseAJourPowerPointAsync with false, the stored event handler and the stored
 * flag, then waits for the result. An error prompt appears only when the result reports failure.
 */
using System;
using System.Threading.Tasks;
using MyBuilder.RUI;
using GalroVik.FW.Classe;

internal sealed class ErrorPromptAction : CommandBase
{
	#region VariablesMembres
	private readonly EventHandler _methodeFichierExecuterEtResultatSousMulti;
	private readonly bool         _isFusionner;
	#endregion

	#region Construteur
	internal ErrorPromptAction(EventHandler executeParametreFichier, bool isFusionner) : base("AfficherReportSelectionnee")
	{
		_methodeFichierExecuterEtResultatSousMulti = executeParametreFichier;
		_isFusionner                               = isFusionner;
	}
	protected override async Task Appliquer(System.CommandLine.Invocation.InvocationContext context)
	{
		var item1 = await AppHelper.MiseAJourPowerPointAsync(false, _methodeFichierExecuterEtResultatSousMulti, _isFusionner);
		// A successful operation returns quietly. A failed one passes the whole result object to
		// the error display.
		if (item1.IsOperationReussie is false)
		{
			Prompt.ShowRetourAvecErreur(item1, string.Empty);
		}
	}
	#endregion
}
