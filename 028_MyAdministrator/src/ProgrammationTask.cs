using System;
using MyAdministrator.RUI.VueModele;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

/// <summary>
/// Vue modèle avec les informations de la Tache en cours avec les détails du serveur de Programmation
/// </summary>
/// <param name="qJeton">Jeton de la tache en cours</param>
/// <param name="qDate">Date de la tache en cours</param>
/// <param name="qNomProjet">Nom du projet de la tache en cours</param>
/// <param name="qNomTask">Nom de la tache</param>
/// <param name="qEtatEnCours">Statut de la tache</param>
/// <param name="qServiceEcouteurProgrammationClient">Ecouteur de la tache</param>
internal sealed class ProgrammationTask(Jeton qJeton, DateTime qDate, string qNomProjet, string qNomTask, EnumEtatProgression qEtatEnCours, ServiceEcouteurProgrammationClient qServiceEcouteurProgrammationClient) : TacheEnCoursGroupeBaseVM(qJeton, qDate, qNomProjet, null, qEtatEnCours, qServiceEcouteurProgrammationClient)
{
	/// <summary>
	/// The base receives null as its fourth argument; this name is kept separately and is what
	/// cancellation sends.
	/// </summary>
	private readonly string _NomTask = qNomTask;

	/// <summary>The programmation's id, the name that cancellation sends.</summary>
	internal string IdProgrammation => _NomTask;

	/// <inheritdoc />
	public override string TypeTache => Traduction.rs_Programmation;

	/// <inheritdoc />
	public override bool CanArreter => true;

	/// <summary>
	/// Command pour arrêter la programmation
	/// </summary>
	/// <inheritdoc />
	protected override async void ArreterExecute()
	{
		if (Prompt.ShowQuestion(string.Format(Traduction.rs_VVArreterProgrammationX, NomTache), null) == EnumDialogResult.Oui)
		{
			// Cancellation uses a new token for this project, issued under the Administrator
			// product name rather than the task's own token.
			var lRetourAvecErreur = await _ServiceProgrammation.AnnulerProgrammation(_NomTask, new Jeton(_Jeton.NomProjet, Editeur.GetNomProduit(EnumProduit.Administrator, false, EnumGamme.IndependantOuServeur), EnumProduit.Administrator));

			// A failed cancellation is only reported; the task's state is not changed here.
			if (!lRetourAvecErreur.IsOperationReussie)
				Prompt.ShowRetourAvecErreur(lRetourAvecErreur, string.Empty);
		}
	}
}
