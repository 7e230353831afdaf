/*
 * Registers a "list-members" subcommand that checks authentication, opens a serialization client,
 * loads the current account and finds one of its AD-flagged groups by name. It then prints that
 * group's users as plain text, CSV or JSON. The account's licence categories, minus GPAO, become
 * the CSV columns and each user's JSON licence entries, and `HasGroupeOf` decides whether a user
 * holds each category. The exit code is 0 on success or for an empty group, 301 for a failed
 * authentication check and 500 for any other failure.
 */
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using TelbeZa.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;

namespace TelbeZa.Commandes.Rooted.Licences.Groups.Commands;

internal static class ListMembersCommand
{
	/// <summary>
	/// `IsRequired` only checks that the option is present, so an empty value can still get
	/// through; `Appliquer` rejects it separately.
	/// </summary>
	private static readonly Option<string> _OptGroupeName = new Option<string>("--name", Traduction.rs_NomDuGroupe)
	{
		IsRequired = true
	};

	private const string _DATA = "Data";

	private const string _NAME = "Name";

	private const string _FIRST_NAME = "FirstName";

	private const string _LOGIN = "Login";

	private const string _EMAIL = "Email";

	private const string _ACTIVE = "Active";

	private const string _BLOCKED = "Blocked";

	private const string _PROJECT_CREATOR = "ProjectCreator";

	private const string _IS_FROM_IDP = "IsFromIDP";

	private const string _LICENSES = "Licenses";

	private const string _INSIDE = "Inside";

	private const string _TYPE = "Type";

	private const string _MODE = "Mode";

	private const string _RENT = "Rent";

	/// <summary>
	/// Builds the command, attaches the group-name and output-format options and the handler, and
	/// then adds it under `parent`.
	/// </summary>
	public static void Generer(Command parent)
	{
		Command command = new Command("list-members", Traduction.rs_ListeDesUtilisateurs);
		command.AddOption(_OptGroupeName);
		command.AddOption(RootedOptions.OptFormatSortie);
		command.SetHandler(Appliquer);
		parent.AddCommand(command);
	}

	/// <summary>
	/// Runs the steps in order and stops at the first failure. Each failure shows its error and
	/// returns a code instead of throwing.
	/// </summary>
	private static Task<int> Appliquer(InvocationContext context)
	{
		// A missing value becomes "", so null and empty input both take the same error path with
		// code 500.
		string text = context.ParseResult.GetValueForOption(_OptGroupeName) ?? "";
		if (string.IsNullOrEmpty(text))
		{
			Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, Traduction.rs_LeNomNePeutPasEtreVide), "");
			return Task.FromResult(500);
		}
		// Authentication is checked before any server call. Its failure is the only path that
		// returns 301.
		RetourAvecErreur<(Authentification authentification, ComptePresentation compte)> retourAvecErreur = TelbeZa.Helpers.Helper.VerifierAuthentificationServerCompte();
		if (!retourAvecErreur.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur, "");
			return Task.FromResult(301);
		}
		(Authentification, ComptePresentation) retour = retourAvecErreur.Retour;
		var (_, comptePresentation) = retour;
		using ServiceSerialisationClient serviceSerialisationClient = new ServiceSerialisationClient(TelbeZa.Helpers.Helper.CreerConfigurationServeur(retour.Item1), new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
		// The client must initialise successfully before `GetCompteSysteme` and
		// `GetCategoriesDuCompte` are called on it.
		RetourAvecErreur retourAvecErreur2 = serviceSerialisationClient.Initialiser(EnumProduit.TelbeZa, true);
		if (!retourAvecErreur2.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur2, "");
			return Task.FromResult(500);
		}
		RetourAvecErreur<CompteSysteme> compteSysteme = serviceSerialisationClient.GetCompteSysteme(comptePresentation.Id);
		if (!RetourAvecErreurHelper.TryGetRetour(compteSysteme, out var retour2))
		{
			Prompt.ShowRetourAvecErreur(compteSysteme, "");
			return Task.FromResult(500);
		}
		// Only groups with `IsAD` set can match, and the name comparison ignores case, so "sales"
		// finds a group named "Sales". If several groups match, the first one wins.
		GroupeSysteme groupeSysteme = retour2.Groupes.FirstOrDefault((GroupeSysteme g) => g.IsAD && string.Equals(text, g.Nom, StringComparison.OrdinalIgnoreCase));
		if (groupeSysteme == null)
		{
			Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, string.Format(Traduction.rs_GroupeIntrouvable, text)), "");
			return Task.FromResult(500);
		}
		// An empty group is reported as information with code 0, and categories are never fetched.
		if (groupeSysteme.Utilisateurs.Count == 0)
		{
			Prompt.ShowInformation(string.Format(Traduction.rs_AucunUtilisateurLicenceReferencedPourGroupeX, text));
			return Task.FromResult(0);
		}
		RetourAvecErreur<List<CategorieDTO>> categoriesDuCompte = serviceSerialisationClient.GetCategoriesDuCompte(comptePresentation.Id);
		if (!RetourAvecErreurHelper.TryGetRetour(categoriesDuCompte, out var retour3))
		{
			Prompt.ShowRetourAvecErreur(categoriesDuCompte, "");
			return Task.FromResult(500);
		}
		// GPAO categories are dropped. The order of this list sets the CSV column order and the
		// order of licence entries in JSON.
		List<CategorieSysteme> categoriesCompte = (from c in retour3
			where c.Type != EnumLicence.GPAO
			select new CategorieSysteme(c.IsLocatif, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside)).ToList();
		ShowListeUsers(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), groupeSysteme.Utilisateurs, categoriesCompte);
		return Task.FromResult(0);
	}

	/// <summary>
	/// Simple and any unrecognised format fall back to the plain listing, which ignores categories.
	/// </summary>
	private static void ShowListeUsers(EnumFormatSortie sortie, List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte)
	{
		switch (sortie)
		{
		case EnumFormatSortie.CSV:
			ShowMessageCSV(users, categoriesCompte);
			break;
		case EnumFormatSortie.JSon:
		case EnumFormatSortie.PrettyJSon:
			ShowMessageJSon(users, categoriesCompte, sortie == EnumFormatSortie.PrettyJSon);
			break;
		case EnumFormatSortie.Simple:
		default:
			ShowMessageClassique(users);
			break;
		}
	}

	private static void ShowMessageJSon(List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte, bool isPretty)
	{
		JsonWriterOptions options = new JsonWriterOptions
		{
			Indented = isPretty,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};
		using MemoryStream memoryStream = new MemoryStream();
		using Utf8JsonWriter utf8JsonWriter = new Utf8JsonWriter(memoryStream, options);
		// Produces {"Data":[{"Name":…,…,"Licenses":[{"Type":…,"Mode":"Rent","Inside":…}]}]}, with
		// one object per user.
		utf8JsonWriter.WriteStartObject();
		utf8JsonWriter.WriteStartArray("Data");
		foreach (UtilisateurSysteme user in users)
		{
			utf8JsonWriter.WriteStartObject();
			utf8JsonWriter.WriteString("Name", user.Nom);
			utf8JsonWriter.WriteString("FirstName", user.Prenom);
			utf8JsonWriter.WriteString("Login", user.Login);
			utf8JsonWriter.WriteString("Email", user.Email);
			utf8JsonWriter.WriteBoolean("Active", user.IsActif);
			utf8JsonWriter.WriteBoolean("Blocked", user.IsLocked);
			utf8JsonWriter.WriteBoolean("ProjectCreator", user.IsCreationProjet);
			utf8JsonWriter.WriteBoolean("IsFromIDP", user.IsAD);
			utf8JsonWriter.WriteStartArray("Licenses");
			foreach (CategorieSysteme item in categoriesCompte)
			{
				// Only categories the user holds are written, so a user who holds none gets an
				// empty "Licenses" array.
				if (!user.HasGroupeOf(item))
				{
					continue;
				}
				utf8JsonWriter.WriteStartObject();
				string formattedLibelle = item.Type.GetFormattedLibelle();
				utf8JsonWriter.WriteString("Type", formattedLibelle);
				// The "Mode" key is present only for rented categories, and "Inside" only when the
				// category's Inside value is not `Non`.
				if (item.IsRent)
				{
					utf8JsonWriter.WriteString("Mode", "Rent");
				}
				if (item.Inside != EnumInside.Non)
				{
					utf8JsonWriter.WriteString("Inside", item.InsideEditorName);
				}
				utf8JsonWriter.WriteEndObject();
			}
			utf8JsonWriter.WriteEndArray();
			utf8JsonWriter.WriteEndObject();
		}
		utf8JsonWriter.WriteEndArray();
		utf8JsonWriter.WriteEndObject();
		// The writer buffers its output, so it must be flushed before the stream's bytes are read.
		utf8JsonWriter.Flush();
		Prompt.ShowInformation(Encoding.UTF8.GetString(memoryStream.ToArray()));
	}

	/// <summary>
	/// The header has eight fixed columns plus one per category. Each row lists the user fields and
	/// then True or False per category, in the same order as the header.
	/// </summary>
	private static void ShowMessageCSV(List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte)
	{
		List<string> list = new List<string> { "Name", "FirstName", "Login", "Email", "Active", "Blocked", "ProjectCreator", "IsFromIDP" };
		foreach (CategorieSysteme item in categoriesCompte)
		{
			// Builds a column label, for example a rented category of type "Pro" with an Inside
			// editor "Acme" becomes "Pro Rent (Acme)".
			string text = item.Type.GetFormattedLibelle();
			if (item.IsRent)
			{
				text += " Rent";
			}
			if (item.Inside != EnumInside.Non)
			{
				text = text + " (" + item.InsideEditorName + ")";
			}
			list.Add(text);
		}
		string text2 = TelbeZa.Helpers.Helper.GenererLigneCSV(list.ToArray()) + Environment.NewLine;
		foreach (UtilisateurSysteme user in users)
		{
			List<string> list2 = new List<string>
			{
				user.Nom,
				user.Prenom,
				user.Login,
				user.Email,
				user.IsActif.ToString(),
				user.IsLocked.ToString(),
				user.IsCreationProjet.ToString(),
				user.IsAD.ToString()
			};
			foreach (CategorieSysteme item2 in categoriesCompte)
			{
				list2.Add(user.HasGroupeOf(item2).ToString());
			}
			text2 = text2 + TelbeZa.Helpers.Helper.GenererLigneCSV(list2.ToArray()) + Environment.NewLine;
		}
		// `Trim` removes the newline after the last row, and any leading or trailing whitespace in
		// the first or last cell.
		Prompt.ShowInformation(text2.Trim());
	}

	/// <summary>
	/// Lists only "Nom Prenom (Login)" per user under a translated heading, without licence data.
	/// </summary>
	private static void ShowMessageClassique(List<UtilisateurSysteme> users)
	{
		string text = Traduction.rs_Utilisateurs + " :" + Environment.NewLine;
		foreach (UtilisateurSysteme user in users)
		{
			text = text + user.Nom + " " + user.Prenom + " (" + user.Login + ")" + Environment.NewLine;
		}
		Prompt.ShowInformation(text.Trim());
	}
}
