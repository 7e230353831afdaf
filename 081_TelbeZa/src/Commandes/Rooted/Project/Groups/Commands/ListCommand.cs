/*
 * Defines a "list" subcommand that prints the project's user groups. After the project sign-in
 * check, it opens a persistence client and loads the full user management; the project itself is
 * not loaded through ChargerProjet here. It then sorts the groups by name and passes them to
 * ShowListeUsers, which picks CSV, JSON, pretty JSON or a plain text listing from the
 * output-format option. It returns 301 on sign-in failure, 500 when persistence setup or loading
 * fails, and 0 otherwise.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance;
using MyCore.FW.Classe;
using MyKernel.BI.Securite.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using TelbeZa.BI.MyEnum;
using TelbeZa.BI.Classe;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Commands;

internal static class ListCommand
{
	/// <summary>
	/// Key names shared by the JSON and CSV outputs, so both formats use the same field names.
	/// </summary>
	private const string _DATA = "Data";

	private const string _NAME = "Name";

	private const string _IS_FROM_IDP = "IsFromIDP";

	public static void Generer(Command parent)
	{
		Command command = new Command("list", Traduction.rs_ListeDesGroupes);
		command.AddOption(RootedOptions.OptFormatSortie);
		command.SetHandler((Func<InvocationContext, Task>)Appliquer);
		parent.AddCommand(command);
	}

	private static Task<int> Appliquer(InvocationContext context)
	{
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
		// Every return from here on passes through the finally, which disconnects the client.
		try
		{
			((PersistanceProjetBase)persistanceProjetClient).Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			IRetourAvecErreur retourAvecErreur3 = ((PersistanceProjetBase)persistanceProjetClient).ChargerGestionUtilisateursComplete(((PersistanceProjetBase)persistanceProjetClient).Projet.GestionUtilisateurs, (Utilisateur)null, isEtablirLiensUsersGroups: false, isChargerLoginIdP: true);
			if (!retourAvecErreur3.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur3, "");
				return Task.FromResult(500);
			}
			// OrderBy on the name uses the default string comparer, so the order follows the
			// current culture.
			ShowListeUsers(context.ParseResult.GetValueForOption<EnumFormatSortie>(RootedOptions.OptFormatSortie), ((PersistanceProjetBase)persistanceProjetClient).Projet.GestionUtilisateurs.Groupes.OrderBy((UtilisateurGroupe u) => u.Nom).ToList());
			return Task.FromResult(0);
		}
		finally
		{
			((PersistanceProjetBase)persistanceProjetClient).Deconnecter(true);
		}
	}

	private static void ShowListeUsers(EnumFormatSortie sortie, List<UtilisateurGroupe> groups)
	{
		switch (sortie)
		{
		case EnumFormatSortie.CSV:
			ShowMessageCSV(groups);
			return;
		case EnumFormatSortie.JSon:
		case EnumFormatSortie.PrettyJSon:
			ShowMessageJSon(groups, sortie == EnumFormatSortie.PrettyJSon);
			return;
		}
		// Any format value not matched by the cases above falls through to the plain listing.
		ShowMessageClassique(groups);
	}

	private static void ShowMessageJSon(List<UtilisateurGroupe> groups, bool isPretty)
	{
		// UnsafeRelaxedJsonEscaping leaves accented and HTML-sensitive characters unescaped, so
		// group names print as written.
		JsonWriterOptions options = new JsonWriterOptions
		{
			Indented = isPretty,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};
		using MemoryStream memoryStream = new MemoryStream();
		using (Utf8JsonWriter utf8JsonWriter = new Utf8JsonWriter(memoryStream, options))
		{
			// The output has the shape {"Data":[{"Name":"Sales","IsFromIDP":false}]}, with one
			// object per group; an empty list gives {"Data":[]}.
			utf8JsonWriter.WriteStartObject();
			utf8JsonWriter.WriteStartArray(_DATA);
			foreach (UtilisateurGroupe group in groups)
			{
				utf8JsonWriter.WriteStartObject();
				utf8JsonWriter.WriteString(_NAME, group.Nom);
				utf8JsonWriter.WriteBoolean(_IS_FROM_IDP, ((UtilisateurBase)group).IsAD);
				utf8JsonWriter.WriteEndObject();
			}
			utf8JsonWriter.WriteEndArray();
			utf8JsonWriter.WriteEndObject();
			// Flush is needed before reading the stream, because the writer buffers and ToArray
			// would otherwise miss pending bytes.
			utf8JsonWriter.Flush();
			Prompt.ShowInformation(Encoding.UTF8.GetString(memoryStream.ToArray()));
		}
	}

	private static void ShowMessageCSV(List<UtilisateurGroupe> groups)
	{
		// A header row Name, IsFromIDP comes first, then one row per group with IsAD written as
		// True or False by bool.ToString; the final Trim drops the trailing newline.
		string text = global::TelbeZa.Helpers.Helper.GenererLigneCSV(new string[2] { _NAME, _IS_FROM_IDP }) + Environment.NewLine;
		foreach (UtilisateurGroupe group in groups)
		{
			text = text + global::TelbeZa.Helpers.Helper.GenererLigneCSV(new string[2]
			{
				group.Nom,
				((UtilisateurBase)group).IsAD.ToString()
			}) + Environment.NewLine;
		}
		Prompt.ShowInformation(text.Trim());
	}

	private static void ShowMessageClassique(List<UtilisateurGroupe> groups)
	{
		// The translated heading is followed by one group name per line; Trim removes the last
		// newline, and with no groups only the heading is shown.
		string text = Traduction.rs_ListeDesGroupes + " :" + Environment.NewLine;
		foreach (UtilisateurGroupe group in groups)
		{
			text += group.Nom;
			text += Environment.NewLine;
		}
		Prompt.ShowInformation(text.Trim());
	}
}
