/*
 * Defines an "import" subcommand that adds or updates project user groups from a
 * semicolon-separated file. After the project sign-in check, it opens a persistence client, loads
 * the project and its full user management, reads the file line by line and splits each line into
 * cells. The rows go to ImportUtilisateurGroupeProjet, which first verifies and transforms every
 * row and only then imports them. The handler runs synchronously and wraps its exit code in a
 * completed task: 301 on sign-in failure, 500 on any other failure, 0 on success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Persistance.Classe;
using MyCore.FW.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.Text;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Commands;

internal static class ImportCommand
{
	/// <summary>
	/// Required, so the parser stops before the handler when --file is missing.
	/// </summary>
	private static readonly Option<string> _OptFile;

	static ImportCommand()
	{
		_OptFile = new Option<string>("--file", Traduction.rs_FichierCSV)
		{
			IsRequired = true
		};
	}

	public static void Generer(Command parent)
	{
		Command command = new Command("import", Traduction.rs_AjouterModifierGroupesDepuisFichierCsv);
		command.AddOption(_OptFile);
		command.SetHandler((Func<InvocationContext, Task>)Appliquer);
		parent.AddCommand(command);
	}

	private static Task<int> Appliquer(InvocationContext context)
	{
		string text = context.ParseResult.GetValueForOption<string>(_OptFile) ?? "";
		RetourAvecErreur<(TelbeZa.BI.Classe.Authentification, InfoCompte)> retourAvecErreur = global::TelbeZa.Helpers.Helper.VerifierAuthentificationProjet();
		if (!retourAvecErreur.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur((IRetourAvecErreur)retourAvecErreur, "");
			return Task.FromResult(301);
		}
		var (authentification2, infoCompte2) = retourAvecErreur.Retour;
		ConfigurationServeur configurationServeur = global::TelbeZa.Helpers.Helper.CreerConfigurationServeur(authentification2);
		PersistanceProjetClient persistanceProjetClient = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, configurationServeur, authentification2.Projet, infoCompte2);
		RetourAvecErreur retourAvecErreur2 = ((PersistanceProjetBase)persistanceProjetClient).InitialiserPersistance((IServicePersistanceMySystemCallBack)new ServicePersistanceCallBackBouchon(false), authentification2.LoginProjet);
		if (!((RetourAvecErreurBase)retourAvecErreur2).IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur2, "");
			return Task.FromResult(500);
		}
		// From here on every return goes through the finally, which disconnects the client.
		try
		{
			((PersistanceProjetBase)persistanceProjetClient).Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			// The importer needs the read-write client, so the persistence is cast to it; the same
			// object then loads the project through its read-only base type.
			PersistanceMySystemClientLectureEcriture persistanceMySystemClientLectureEcriture = (PersistanceMySystemClientLectureEcriture)(object)((PersistanceProjetBase)persistanceProjetClient).GetPersistance();
			((PersistanceMySystemClientLecture)persistanceMySystemClientLectureEcriture).ChargerProjet(((PersistanceProjetBase)persistanceProjetClient).Projet, false);
			IRetourAvecErreur retourAvecErreur3 = ((PersistanceProjetBase)persistanceProjetClient).ChargerGestionUtilisateursComplete(((PersistanceProjetBase)persistanceProjetClient).Projet.GestionUtilisateurs, (Utilisateur)null, isEtablirLiensUsersGroups: false, isChargerLoginIdP: true);
			if (!retourAvecErreur3.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur3, "");
				return Task.FromResult(500);
			}
			List<List<string>> list = new List<List<string>>();
			(bool, IEnumerable<string>) tuple = FileHelper.LireLigne(text, Encoding.Default);
			// A failed read and a null line sequence are both reported with the
			// file-does-not-exist message naming the given path.
			if (!tuple.Item1 || tuple.Item2 == null)
			{
				Prompt.ShowRetourAvecErreur((IRetourAvecErreur)new RetourAvecErreur(false, string.Format(Traduction.rs_LeFichierXNExistePas, text), (string)null, false, (string)null), "");
				return Task.FromResult(500);
			}
			foreach (string item in tuple.Item2)
			{
				// Each line is split on every ';', so "Sales;x" gives ["Sales", "x"] and an empty
				// line gives a single empty cell.
				string[] array = item.Split(';');
				list.Add(array.ToList());
			}
			ImportUtilisateurGroupeProjet importer = new ImportUtilisateurGroupeProjet(persistanceMySystemClientLectureEcriture, configurationServeur, ((PersistanceProjetBase)persistanceProjetClient).Projet);
			// All rows are checked and transformed before anything is written; any row error ends
			// the command with 500, and Importer is never called.
			RetourAvecListErreur retourAvecErreur4 = ((ImportCsvBase<StructureGroupeProjet, (Utilisateur, UtilisateurGroupe), GroupProjectImport>)importer).VerifierEtTransformerLignes(list);
			if (!retourAvecErreur4.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur((IRetourAvecErreur)retourAvecErreur4, "");
				return Task.FromResult(500);
			}
			RetourAvecErreurEtWarning<(List<(Utilisateur, UtilisateurGroupe)> VraiementCreer, List<(Utilisateur, UtilisateurGroupe)> ErreurCreer, List<(Utilisateur, UtilisateurGroupe)> VraiementModifier, List<(Utilisateur, UtilisateurGroupe)> ErreurModifier, Dictionary<(EnumLicence, bool), int> CompteUtilisé)> retourAvecErreurEtWarning = ((ImportCsvBase<StructureGroupeProjet, (Utilisateur, UtilisateurGroupe), GroupProjectImport>)importer).Importer();
			// Only an Erreur result fails the command; a result carrying warnings still reports
			// success and returns 0.
			if (EnumRetour.Erreur == ((RetourAvecErreurEtWarning)retourAvecErreurEtWarning).Resultat)
			{
				Prompt.ShowRetourAvecErreur((IRetourAvecErreur)RetourAvecErreurHelper.ToRetourAvecErreur((RetourAvecErreurEtWarning)retourAvecErreurEtWarning), "");
				return Task.FromResult(500);
			}
			Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
			return Task.FromResult(0);
		}
		finally
		{
			((PersistanceProjetBase)persistanceProjetClient).Deconnecter(true);
		}
	}
}
