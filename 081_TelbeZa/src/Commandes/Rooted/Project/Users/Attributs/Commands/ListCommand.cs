using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using GalroVik.FW.Classe;
using MyCore.FW.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands;

/// <summary>
/// CLI command "list": shows the attributes of the single user whose login or e-mail contains the
/// search text, as text, CSV or JSON, as the groups' attribute list does for a group.
/// </summary>
internal static class ListCommand
{
	private static readonly Option<string> _OptSearch = new Option<string>("--search", Traduction.rs_LoginOuMailUtilisateurAChercher) { IsRequired = true };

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
		string recherche = context.ParseResult.GetValueForOption(_OptSearch) ?? "";
		var auth = Helper.VerifierAuthentificationProjet();
		if (!auth.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(auth);
			return Task.FromResult(301);
		}

		(Authentification a, InfoCompte infoCompte) = auth.Retour;
		PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, Helper.CreerConfigurationServeur(a), a.Projet, infoCompte);
		RetourAvecErreur retourInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), a.LoginProjet);
		if (!retourInit.IsOperationReussie)
		{
			Prompt.ShowRetourAvecErreur(retourInit);
			return Task.FromResult(500);
		}
		try
		{
			persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
			IRetourAvecErreur retourUsers = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
			if (!retourUsers.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourUsers);
				return Task.FromResult(500);
			}

			List<Utilisateur> trouves = persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs
				.Where(u => (u.Login ?? "").Contains(recherche, StringComparison.OrdinalIgnoreCase) || (u.Email ?? "").Contains(recherche, StringComparison.OrdinalIgnoreCase)).ToList();
			if (trouves.Count != 1)
			{
				// None or several: the error names the candidates so that the search can be narrowed.
				Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, trouves.Count == 0 ? string.Format(Traduction.rs_UtilisateurOuGroupe0Introuvable, recherche) : Traduction.rs_PlusieursUtilisateursRetrouved, string.Join(Environment.NewLine, trouves.Select(u => u.Login))));
				return Task.FromResult(500);
			}

			Afficher(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), trouves[0].Attributs);
		}
		finally
		{
			persistanceProjet.Deconnecter(true);
		}
		return Task.FromResult(0);
	}

	private static void Afficher(EnumFormatSortie sortie, ListeAttributsValeurs attributs)
	{
		var valeurs = ((Dictionary<Attribut, List<ValeurAttribut>>)attributs).Select(a => (a.Key.Nom, Valeurs: a.Value.Select(v => v.Valeur).ToList())).ToList();
		switch (sortie)
		{
		case EnumFormatSortie.CSV:
			Prompt.ShowInformation(string.Join(Environment.NewLine, new[] { Helper.GenererLigneCSV("Attribute", "Values") }.Concat(valeurs.Select(v => Helper.GenererLigneCSV(v.Nom, string.Join(" | ", v.Valeurs))))));
			break;
		case EnumFormatSortie.JSon:
		case EnumFormatSortie.PrettyJSon:
			var donnees = new { Data = valeurs.Select(v => new { Attribute = v.Nom, Values = v.Valeurs }) };
			Prompt.ShowInformation(JsonSerializer.Serialize(donnees, new JsonSerializerOptions { WriteIndented = sortie == EnumFormatSortie.PrettyJSon, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			break;
		default:
			Prompt.ShowInformation(Traduction.rs_Attributs + " :" + Environment.NewLine + string.Join(Environment.NewLine, valeurs.Select(v => v.Nom + " : " + string.Join(", ", v.Valeurs))));
			break;
		}
	}
}
