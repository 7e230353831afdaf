using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using MyFile.Data.Helper;
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using TelbeZa.BI.Classe;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands;

/// <summary>
/// CLI command "import": reads a semicolon-separated CSV of user attribute values (login, e-mail, then one column per
/// attribute of the project) and applies it to the signed-in project's users, as the groups' import does for the
/// groups. Exit codes: 0 success, 301 not authenticated, 500 any other failure.
/// </summary>
internal static class ImportCommand
{
	private static readonly Option<string> _OptFile = new Option<string>("--file", Traduction.rs_FichierCSV) { IsRequired = true };

	public static void Generer(Command parent)
	{
		Command command = new Command("import", Traduction.rs_AjouterAttributsDepuisFichierCsv);
		command.AddOption(_OptFile);
		command.SetHandler(Appliquer);
		parent.AddCommand(command);
	}

	private static Task<int> Appliquer(InvocationContext context)
	{
		string fichier = context.ParseResult.GetValueForOption(_OptFile) ?? "";
		var auth = TelbeZa.Helpers.Helper.VerifierAuthentificationProjet();
		if (!auth.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(auth);
			return Task.FromResult(301);
		}

		(Authentification a, InfoCompte infoCompte) = auth.Retour;
		return Importer(a, infoCompte, fichier);
	}

	/// <summary>
	/// The import behind the project sign-in.
	/// </summary>
	internal static Task<int> Importer(Authentification a, InfoCompte infoCompte, string fichier)
	{
		ConfigurationServeur config = TelbeZa.Helpers.Helper.CreerConfigurationServeur(a);
		PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, a.Projet, infoCompte);
		RetourAvecErreur retourInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), a.LoginProjet);
		if (!retourInit.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourInit);
			return Task.FromResult(500);
		}
		try
		{
			// The project is loaded for its attributes (the CSV's columns), then its users, whose rows the import matches.
			persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			persistanceProjet.GetPersistance().ChargerProjet(persistanceProjet.Projet, false);
			IRetourAvecErreur retourUsers = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
			if (!retourUsers.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourUsers);
				return Task.FromResult(500);
			}
			(bool isSource, IEnumerable<string> lignesFichier) = FileHelper.LireLigne(fichier, Encoding.Default);
			if (!isSource || lignesFichier == null)
			{
				Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, string.Format(Traduction.rs_LeFichierXNExistePas, fichier)));
				return Task.FromResult(500);
			}
			List<List<string>> lignes = lignesFichier.Select(ligne => TraitementTexte.SplitInterne(ligne, ";", '"', '"').ToList()).ToList();

			var import = new ImportUtilisateurAttributProjet((PersistanceMySystemClientLectureEcriture)(object)persistanceProjet.GetPersistance(), config, persistanceProjet.Projet);
			// Every row is checked before anything is written: an unknown user stops the import with nothing applied.
			RetourAvecListErreur verifications = import.VerifierEtTransformerLignes(lignes);
			if (!verifications.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(verifications);
				return Task.FromResult(500);
			}
			var retourImport = import.Importer();
			if (EnumRetour.Warning == retourImport.Resultat || !RetourAvecErreurHelper.ToRetourAvecErreur(retourImport).IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(RetourAvecErreurHelper.ToRetourAvecErreur(retourImport));
				return Task.FromResult(500);
			}
			Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
		}
		finally
		{
			persistanceProjet.Deconnecter(true);
		}
		return Task.FromResult(0);
	}
}
