/*
 * Defines the "export" subcommand, which writes project attributes per user group to a CSV file.
 * The handler checks the stored project sign-in, then passes the authentication and account to
 * Exporter. Exporter opens a project persistence client, loads the project and its full user
 * management, and streams an ExportCsv of the filtered attributes and groups into the file. It
 * returns 301 when sign-in fails, 500 for any load or write failure, and 0 on success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Securite.Classe;
using MyCore.FW.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Attributs.Commands;

internal static class ExportCommand
{
	/// <summary>
	/// Created once in the static constructor and shared by every invocation; because it is
	/// required, the parser rejects the command before the handler runs if --file is absent.
	/// </summary>
	private static readonly Option<string> _OptFile;

	static ExportCommand()
	{
		_OptFile = new Option<string>("--file", Traduction.rs_FichierCSV)
		{
			IsRequired = true
		};
	}

	public static void Generer(Command parent)
	{
		Command command = new Command("export", Traduction.rs_ExporterAttributsDansFichierCsv);
		command.AddOption(_OptFile);
		command.SetHandler((Func<InvocationContext, Task>)Appliquer);
		parent.AddCommand(command);
	}

	private static async Task<int> Appliquer(InvocationContext context)
	{
		// The empty-string fallback applies only if parsing yields null, which the required option
		// normally prevents.
		string file = context.ParseResult.GetValueForOption<string>(_OptFile) ?? "";
		RetourAvecErreur<(TelbeZa.BI.Classe.Authentification, InfoCompte)> projetAuthentifier = global::TelbeZa.Helpers.Helper.VerifierAuthentificationProjet();
		if (!projetAuthentifier.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur((IRetourAvecErreur)projetAuthentifier, "");
			// 301 marks a sign-in failure, distinct from the 500 returned for every later failure.
			return 301;
		}
		var (authentification2, infoCompte2) = projetAuthentifier.Retour;
		return await Exporter(authentification2, infoCompte2, file);
	}

	/// <summary>
	/// The export behind the project sign-in.
	/// </summary>
	internal static async Task<int> Exporter(TelbeZa.BI.Classe.Authentification authentification2, InfoCompte infoCompte2, string file)
	{
		ConfigurationServeur configurationServeur = global::TelbeZa.Helpers.Helper.CreerConfigurationServeur(authentification2);
		PersistanceProjetClient persistanceProjetClient = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, configurationServeur, authentification2.Projet, infoCompte2);
		// The persistence must be initialised before anything is loaded; if this fails, the method
		// returns before the try block, so Deconnecter is not called.
		RetourAvecErreur retourAvecErreur = ((PersistanceProjetBase)persistanceProjetClient).InitialiserPersistance((IServicePersistanceMySystemCallBack)new ServicePersistanceCallBackBouchon(false), authentification2.LoginProjet);
		if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur, "");
			return 500;
		}
		// Every return inside this block, error paths included, passes through the finally, which
		// disconnects the client.
		try
		{
			((PersistanceProjetBase)persistanceProjetClient).Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			((PersistanceProjetBase)persistanceProjetClient).GetPersistance().ChargerProjet(((PersistanceProjetBase)persistanceProjetClient).Projet, false);
			IRetourAvecErreur retourAvecErreur2 = ((PersistanceProjetBase)persistanceProjetClient).ChargerGestionUtilisateursComplete(((PersistanceProjetBase)persistanceProjetClient).Projet.GestionUtilisateurs, (Utilisateur)null, isEtablirLiensUsersGroups: false, isChargerLoginIdP: true);
			if (!retourAvecErreur2.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur2, "");
				return 500;
			}
			// The LOGIN attribute is dropped (current culture, case-insensitive) and the group
			// named Base is dropped (ordinal, case-insensitive); e.g. groups Base, Sales and
			// admins export only Sales and admins.
			List<Attribut> attributs = ((PersistanceProjetBase)persistanceProjetClient).Projet.Attributs.Where((Attribut a) => !a.Nom.Equals("LOGIN", StringComparison.CurrentCultureIgnoreCase)).ToList();
			List<UtilisateurGroupe> collectionGroup = (from g in ((PersistanceProjetBase)persistanceProjetClient).Projet.GestionUtilisateurs.Groupes
				where !string.Equals(g.Nom, "Base", StringComparison.OrdinalIgnoreCase)
				select g).ToList();
			ExportCsv<StructureAttributGroupeProjet, UtilisateurGroupe> exportCsv = new ExportCsv<StructureAttributGroupeProjet, UtilisateurGroupe>(new StructureAttributGroupeProjet(attributs), collectionGroup);
			try
			{
				// The stream is disposed when this block ends, after Exporter has written every
				// row; an exception from opening or writing is shown and turns into 500.
				await using Stream stream = FileHelper.OuvrirFichierPourEnregistrer(file);
				exportCsv.Exporter(stream);
			}
			catch (Exception ex)
			{
				Prompt.ShowException(ex, true);
				return 500;
			}
			Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
			return 0;
		}
		finally
		{
			((PersistanceProjetBase)persistanceProjetClient).Deconnecter(true);
		}
	}
}
