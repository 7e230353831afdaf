using System.CommandLine;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Maintenance;
using MyTranslation.FW;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;

namespace TelbeZa.Commandes.Rooted.Project.Maintenance.Commands;

/// <summary>
/// CLI command "regenerate-ids": asks the server's project maintenance service to regenerate the
/// identifiers of the signed-in project. Exit codes: 0 success, 301 not authenticated, 500 failure.
/// </summary>
internal static class RegenerateIdsCommand
{
	public static void Generer(Command parent)
	{
		Command command = new Command("regenerate-ids", "Regenerates the identifiers of the project's items");
		command.SetHandler(Appliquer);
		parent.AddCommand(command);
	}

	private static async Task<int> Appliquer(InvocationContext context)
	{
		var auth = Helper.VerifierAuthentificationProjet();
		if (!auth.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(auth);
			return CustomExitCode.ERREUR_AUTHENTIFICATION;
		}

		Authentification authent = auth.Retour.authent;
		ServiceMaintenanceProjetClient client = new ServiceMaintenanceProjetClient(Helper.CreerConfigurationServeur(authent));
		var retour = await client.RegenerateIdsAsync(new Jeton(authent.Projet, authent.LoginProjet, EnumProduit.TelbeZa));
		if (!retour.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retour);
			return CustomExitCode.ERREUR_IMPREVUE;
		}

		Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
		return CustomExitCode.SUCCES;
	}
}
