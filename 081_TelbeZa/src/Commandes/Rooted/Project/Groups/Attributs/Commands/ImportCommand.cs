/*
 * Adds an "import" subcommand that reads a CSV file and imports group attributes into the
 * signed-in project. The handler checks the project sign-in first and returns 301 if it fails;
 * otherwise it passes the sign-in details to Importer. Importer opens project persistence, loads
 * the project and its full user management, and splits every file line into columns. It then
 * passes the rows to ImportGroupeAttributProjet, which verifies them before importing. Each
 * failure it reports after sign-in returns 500, and success returns 0.
 */
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MyFile.Data.Helper;
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using TelbeZa.BI.Classe;
using MyTranslation.FW;
using MyException.FW.Interface;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Attributs.Commands;

internal static class ImportCommand
{
	/// <summary>
	/// Created once in the static constructor as a required option, so a missing --file is a parse
	/// error rather than a handler call.
	/// </summary>
	private static readonly Option<string> _OptFile;

	public static void Generer(Command parent)
	{
		Command command = new Command("import", Traduction.rs_AjouterAttributsDepuisFichierCsv);
		command.AddOption(_OptFile);
		command.SetHandler(Appliquer);
		parent.AddCommand(command);
	}

	private static Task<int> Appliquer(InvocationContext context)
	{
		// A null option value becomes an empty path string instead of reaching Importer as null.
		string valueForOption =  context.ParseResult.GetValueForOption(_OptFile) ?? "";
		var auth = TelbeZa.Helpers.Helper.VerifierAuthentificationProjet();
		if (!auth.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(auth);
			return Task.FromResult(301);
		}

		return Importer(auth.Retour, valueForOption);
	}

	/// <summary>
	/// The import behind the project sign-in.
	/// </summary>
	internal static Task<int> Importer((Authentification a, InfoCompte infoCompte) details, string valueForOption)
	{
		ConfigurationServeur config = TelbeZa.Helpers.Helper.CreerConfigurationServeur(details.a);
		PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, details.a.Projet, details.infoCompte);
		// A failure here returns before the try block, so Deconnecter is not called for
		// persistence that did not initialise.
		RetourAvecErreur retourAvecErreur = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), details.a.LoginProjet);
		if (!retourAvecErreur.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur);
			return Task.FromResult(500);
		}
		try
		{
			// The factory supplies an empty project that ChargerProjet fills in; the import below
			// works on this same instance and its user management.
			persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			((PersistanceMySystemClientLecture)(PersistanceMySystemClientLectureEcriture)(object)persistanceProjet.GetPersistance()).ChargerProjet(persistanceProjet.Projet);
			IRetourAvecErreur retourAvecErreur2 = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
			if (!retourAvecErreur2.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur2);
				return Task.FromResult(500);
			}
			List<List<string>> list = new List<List<string>>();
			(bool, IEnumerable<string>) tuple = FileHelper.LireLigne(valueForOption, Encoding.Default);
			// The file is read with Encoding.Default, and either a false flag or a null line
			// sequence is reported as a missing file.
			if (!tuple.Item1 || tuple.Item2 == null)
			{
				Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, string.Format(Traduction.rs_LeFichierXNExistePas, valueForOption)));
				return Task.FromResult(500);
			}
			foreach (string ligne in tuple.Item2)
			{
				// Each line becomes one row of columns, split on ';' with '"' passed as both quote
				// characters; rows keep the file's line order.
				List<string> colonnes = TraitementTexte.SplitInterne(ligne, ";", '"', '"').ToList();
				list.Add(colonnes);
			}
			ImportGroupeAttributProjet importGroupeAttributProjet = new ImportGroupeAttributProjet((PersistanceMySystemClientLectureEcriture)(object)persistanceProjet.GetPersistance(), config, persistanceProjet.Projet);
			// Every row is verified and transformed before Importer runs, so a failed check
			// returns 500 without calling the import step.
			RetourAvecListErreur retourAvecErreur3 = ((ImportCsvBase<StructureAttributGroupeProjet, UtilisateurGroupe, GroupeAttributProjetImport>)(object)importGroupeAttributProjet).VerifierEtTransformerLignes(list);
			if (!retourAvecErreur3.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur3);
				return Task.FromResult(500);
			}
			RetourAvecErreurEtWarning<(List<UtilisateurGroupe> ajoutes, List<UtilisateurGroupe> modifies, List<UtilisateurGroupe> supprimes, List<UtilisateurGroupe> ignores, Dictionary<(EnumLicence, bool), int>)> retourAvecErreurEtWarning = ((ImportCsvBase<StructureAttributGroupeProjet, UtilisateurGroupe, GroupeAttributProjetImport>)(object)importGroupeAttributProjet).Importer();
			// A warning or error result also ends with exit code 500 and the success message is not shown.
			if (EnumRetour.Warning == retourAvecErreurEtWarning.Resultat || !RetourAvecErreurHelper.ToRetourAvecErreur(retourAvecErreurEtWarning).IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(RetourAvecErreurHelper.ToRetourAvecErreur(retourAvecErreurEtWarning));
				return Task.FromResult(500);
			}
			Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
		}
		finally
		{
			// Runs on every path through the try block, including its early 500 returns and any
			// exception, so the connection is closed before the exit code is returned.
			persistanceProjet.Deconnecter(true);
		}
		return Task.FromResult(0);
	}

	/// <summary>
	/// Builds the required --file option before Generer can first read _OptFile.
	/// </summary>
	static ImportCommand()
	{
		Option<string> option = new Option<string>("--file", Traduction.rs_FichierCSV);
		option.IsRequired = true;
		_OptFile = option;
	}
}
