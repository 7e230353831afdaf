/*
 * Adds a "list" subcommand that prints the attributes and values of one group in the signed-in
 * project. If the project sign-in check fails, it returns 301. Otherwise it opens project
 * persistence, loads the project and its full user management, and looks up groups with the
 * --search text. No match or several matches end with 500, and several matches list the names
 * found. Exactly one match is printed in the format chosen by the shared output-format option. The
 * connection is closed in a finally block once persistence is initialised, and success returns 0.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using TelbeZa.Helpers;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using TelbeZa.BI.Classe;
using TelbeZa.BI.MyEnum;
using MyTranslation.FW;
using MyException.FW.Interface;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Attributs.Commands;

internal static class ListCommand
{
	/// <summary>
	/// Built in the static constructor as a required option that also has an empty default value.
	/// </summary>
	private static readonly Option<string> _OptSearch;

	/// <summary>
	/// These names serve both as JSON property names and as CSV header cells, giving for example
	/// {"Data":[{"Attribute":"Site","Values":["A","B"]}]} in JSON and a header row of Attribute and
	/// Values in CSV.
	/// </summary>
	private const string _DATA = "Data";

	private const string _ATTRIBUT = "Attribute";

	private const string _VALUES = "Values";

	public static void Generer(Command parent)
	{
		Command command = new Command("list", Traduction.rs_ListerAttributsUtilisateur);
		command.AddOption(_OptSearch);
		command.AddOption(RootedOptions.OptFormatSortie);
		command.SetHandler(Appliquer);
		parent.AddCommand(command);
	}

	private static Task<int> Appliquer(InvocationContext context)
	{
		// A null value becomes an empty search string before the group lookup.
		string valueForOption = context.ParseResult.GetValueForOption(_OptSearch) ?? "";
		var auth = Helper.VerifierAuthentificationProjet();
		if (!auth.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(auth);
			return Task.FromResult(301);
		}

		(Authentification a, InfoCompte infoCompte) details = auth.Retour;
		ConfigurationServeur config = TelbeZa.Helpers.Helper.CreerConfigurationServeur(details.a);
		PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, details.a.Projet, details.infoCompte);
		// A failure here returns before the try block, so Deconnecter is only called once
		// persistence has initialised.
		RetourAvecErreur retourAvecErreur = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), details.a.LoginProjet);
		if (!retourAvecErreur.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourAvecErreur);
			return Task.FromResult(500);
		}
		try
		{
			persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			((PersistanceMySystemClientLecture)(PersistanceMySystemClientLectureEcriture)(object)persistanceProjet.GetPersistance()).ChargerProjet(persistanceProjet.Projet);
			IRetourAvecErreur retourAvecErreur2 = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
			if (!retourAvecErreur2.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur2);
				return Task.FromResult(500);
			}
			// Matching is a case-insensitive substring test, so "adm" matches both "Admin" and
			// "Sysadmins"; a single exact name is taken even when other names also contain it.
			List<UtilisateurGroupe> list = TelbeZa.Helpers.Helper.RechercherGroupes(persistanceProjet.Projet.GestionUtilisateurs.Groupes, valueForOption);
			// Several matches are an error rather than a choice. Each name is appended with a
			// newline, so two groups give "Admin\nSysadmins\n" as the error detail.
			if (list.Count > 1)
			{
				string text = "";
				foreach (UtilisateurGroupe item in list)
				{
					text += item.Nom;
					text += Environment.NewLine;
				}
				Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, Traduction.rs_PlusieursUtilisateursRetrouved, text));
				return Task.FromResult(500);
			}
			// Checked after the several-matches case, so reaching First below means the list holds
			// exactly one group.
			if (list.Count == 0)
			{
				Prompt.ShowRetourAvecErreur(new RetourAvecErreur(isOperationReussie: false, Traduction.rs_GroupeIntrouvable));
				return Task.FromResult(500);
			}
			UtilisateurGroupe utilisateurGroupe = list.First();
			ShowListeUsers(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), utilisateurGroupe.Attributs);
		}
		finally
		{
			persistanceProjet.Deconnecter(true);
		}
		return Task.FromResult(0);
	}

	private static void ShowListeUsers(EnumFormatSortie sortie, ListeAttributsValeurs attributs)
	{
		switch (sortie)
		{
		case EnumFormatSortie.CSV:
			ShowMessageCSV(attributs);
			break;
		case EnumFormatSortie.JSon:
		case EnumFormatSortie.PrettyJSon:
			ShowMessageJSon(attributs, sortie == EnumFormatSortie.PrettyJSon);
			break;
		// Every format other than CSV, JSon and PrettyJSon falls back to the plain text layout.
		default:
			ShowMessageClassique(attributs);
			break;
		}
	}

	private static void ShowMessageJSon(ListeAttributsValeurs attributs, bool isPretty)
	{
		JsonWriterOptions options = new JsonWriterOptions
		{
			Indented = isPretty,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};
		using MemoryStream memoryStream = new MemoryStream();
		using Utf8JsonWriter utf8JsonWriter = new Utf8JsonWriter(memoryStream, options);
		utf8JsonWriter.WriteStartObject();
		utf8JsonWriter.WriteStartArray(_DATA);
		// The attribute list is enumerated as a dictionary from attribute to its values, so
		// entries appear in that dictionary's enumeration order.
		foreach (KeyValuePair<Attribut, List<ValeurAttribut>> attribute in (Dictionary<Attribut, List<ValeurAttribut>>)attributs)
		{
			utf8JsonWriter.WriteStartObject();
			utf8JsonWriter.WriteString(_ATTRIBUT, attribute.Key.Nom);
			utf8JsonWriter.WriteStartArray(_VALUES);
			foreach (ValeurAttribut item in attribute.Value)
			{
				utf8JsonWriter.WriteStringValue(item.Valeur);
			}
			utf8JsonWriter.WriteEndArray();
			utf8JsonWriter.WriteEndObject();
		}
		utf8JsonWriter.WriteEndArray();
		utf8JsonWriter.WriteEndObject();
		// The writer buffers its output, so Flush must run before ToArray, or the stream could
		// miss the final bytes.
		utf8JsonWriter.Flush();
		Prompt.ShowInformation(Encoding.UTF8.GetString(memoryStream.ToArray()));
	}

	private static void ShowMessageCSV(ListeAttributsValeurs attributs)
	{
		string text = TelbeZa.Helpers.Helper.GenererLigneCSV(_ATTRIBUT, _VALUES) + Environment.NewLine;
		foreach (KeyValuePair<Attribut, List<ValeurAttribut>> attribute in (Dictionary<Attribut, List<ValeurAttribut>>)attributs)
		{
			// Each attribute gives one CSV line made of its name and its values joined with the
			// "{0} | {1}" pattern; a null join result becomes an empty cell.
			text += TelbeZa.Helpers.Helper.GenererLigneCSV(attribute.Key.Nom, attribute.Value.Select((ValeurAttribut v) => v.Valeur).Concatener("{0} | {1}") ?? "") + Environment.NewLine;
		}
		// Trim removes the newline left after the last row.
		Prompt.ShowInformation(text.Trim());
	}

	private static void ShowMessageClassique(ListeAttributsValeurs attributs)
	{
		// The plain layout is a heading line, then a "name : " line for each attribute, followed
		// by each of its values on its own line indented by two spaces.
		string text = Traduction.rs_Attributs + " :" + Environment.NewLine;
		foreach (KeyValuePair<Attribut, List<ValeurAttribut>> attribute in (Dictionary<Attribut, List<ValeurAttribut>>)attributs)
		{
			text = text + attribute.Key.Nom + " : " + Environment.NewLine;
			foreach (ValeurAttribut item in attribute.Value)
			{
				text = text + "  " + item.Valeur + Environment.NewLine;
			}
		}
		// Trim removes the final newline, together with any leading or trailing whitespace in the
		// first or last value.
		Prompt.ShowInformation(text.Trim());
	}

	static ListCommand()
	{
		// Creates the search option once, with an empty default, before Generer first reads
		// _OptSearch.
		Option<string> option = new Option<string>("--search", () => "", Traduction.rs_NomGroupeAChercher);
		option.IsRequired = true;
		_OptSearch = option;
	}
}
