/*
 * Registers a "list" subcommand that finds exactly one group by the --search text and prints its
 * users as CSV, compact or indented JSON, or plain text, chosen by RootedOptions.OptFormatSortie.
 * The handler follows the same sequence as the other project commands: verify authentication,
 * build server configuration and persistence, initialize it, load the project and its full user
 * management. It runs synchronously and wraps each exit code in Task.FromResult: 301 for failed
 * authentication, 500 for failed loading or a group count other than one, 0 after printing.
 * Persistence is disconnected in the finally once initialization has succeeded.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RPC.Client;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Commandes.Rooted.Project.Users.Commands;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;
using MyException.FW.Classe;
using Helper = TelbeZa.Helpers.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Members.Commands;

internal static class ListCommand
{
    private static readonly Option<string> _OptSearch = new("--search", () => "", Traduction.rs_NomGroupeAChercher) { IsRequired = true };

    public static void Generer(Command parent)
    {
        var command = new Command("list", Traduction.rs_ListeDesUtilisateurs);

        command.AddOption(_OptSearch);
        command.AddOption(RootedOptions.OptFormatSortie);

        command.SetHandler(Appliquer);

        parent.AddCommand(command);
    }

    private static Task<int> Appliquer(InvocationContext context)
    {
        // The default factory on the option already gives an empty string, and the fallback keeps
        // the value non-null.
        var search = context.ParseResult.GetValueForOption(_OptSearch) ?? "";

        var oVerification = Helper.VerifierAuthentificationProjet();
        if (oVerification.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(oVerification);

            return Task.FromResult(301);
        }

        var (auth, infoCompte) = oVerification.Retour;

        var serveur = Helper.CreerConfigurationServeur(auth);
        var persistance = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, serveur, auth.Projet, infoCompte);

        var retInit = persistance.InitialiserPersistance(new MyKernel.BI.Service.Persistance.ServicePersistanceCallBackBouchon(false), auth.LoginProjet);
        if (retInit.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retInit);

            return Task.FromResult(500);
        }

        try
        {
            persistance.Projet = MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
            persistance.GetPersistance().ChargerProjet(persistance.Projet);

            var ret = (persistance as PersistanceProjetBase)!.ChargerGestionUtilisateursComplete(persistance.Projet.GestionUtilisateurs, null, true, false);
            if (ret.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(ret);

                return Task.FromResult(500);
            }

            // The match is a case-insensitive substring, so "dev" also finds "DevOps", and a single
            // exact name wins; one match is required.
            var groupes = Helper.RechercherGroupes(persistance.Projet.GestionUtilisateurs.Groupes, search);

            // With several matches the names are joined, each followed by a newline, and passed as
            // the error detail so the user can narrow the search.
            if (groupes.Count > 1)
            {
                var groupesName = "";

                foreach (var tUtilisateurGroupe in groupes)
                {
                    groupesName += tUtilisateurGroupe.Nom;
                    groupesName += Environment.NewLine;
                }

                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_PlusieursUtilisateursRetrouved, groupesName));

                return Task.FromResult(500);
            }

            if (groupes.Count == 0)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_GroupeIntrouvable, null));

                return Task.FromResult(500);
            }

            // Exactly one group remains here, since counts above one and zero both returned.
            var utilisateurGroup = groupes.First();

            var sortie = context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie);

            ShowListeUsers(sortie, utilisateurGroup.Utilisateurs);

            return Task.FromResult(0);
        }
        finally
        {
            persistance.Deconnecter(true);
        }
    }

    private static void ShowListeUsers(EnumFormatSortie sortie, List<Utilisateur> users)
    {
        // JSon and PrettyJSon share one writer and differ only by indentation; any other format
        // value falls through to the plain text listing.
        switch (sortie)
        {
            case EnumFormatSortie.CSV:
                ShowMessageCSV(users);
                break;
            case EnumFormatSortie.JSon:
            case EnumFormatSortie.PrettyJSon:
                ShowMessageJSon(users, sortie == EnumFormatSortie.PrettyJSon);
                break;
            default:
                ShowMessageClassique(users);
                break;
        }
    }

    /// <summary>
    /// These keys serve both as JSON property names and as the CSV header, so both formats label
    /// fields the same way.
    /// </summary>
    private const string _DATA = "Data";
    private const string _NAME = "Name";
    private const string _FIRST_NAME = "FirstName";
    private const string _LOGIN = "Login";
    private const string _EMAIL = "Email";
    private const string _ACTIVE = "Active";
    private const string _IS_FROM_IDP = "IsFromIDP";

    private static void ShowMessageJSon(List<Utilisateur> users, bool isPretty)
    {
        // UnsafeRelaxedJsonEscaping leaves non-ASCII letters and HTML-sensitive characters
        // unescaped, which keeps accented names readable on the console.
        var options = new System.Text.Json.JsonWriterOptions
        {
            Indented = isPretty,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        using var ms = new MemoryStream();

        // The writer buffers output, so the Flush below is needed before ms.ToArray sees the
        // bytes.
        using var writer = new System.Text.Json.Utf8JsonWriter(ms, options);

        // The output shape is {"Data":[{...},...]}; an empty member list gives {"Data":[]}.
        writer.WriteStartObject();
        writer.WriteStartArray(_DATA);

        foreach (var user in users)
        {
            writer.WriteStartObject();

            writer.WriteString(_LOGIN, user.Login);
            writer.WriteString(_NAME, user.NomUtilisateur);
            writer.WriteString(_FIRST_NAME, user.Prenom);
            writer.WriteString(_EMAIL, user.Email);
            // Booleans are written as the strings "True" or "False" from bool.ToString, not as
            // JSON true or false.
            writer.WriteString(_ACTIVE, user.IsActif.ToString());
            writer.WriteString(_IS_FROM_IDP, user.IsAD.ToString());

            writer.WriteEndObject();
        }

        writer.WriteEndArray();
        writer.WriteEndObject();
        writer.Flush();

        Prompt.ShowInformation(System.Text.Encoding.UTF8.GetString(ms.ToArray()));
    }

    private static void ShowMessageCSV(List<Utilisateur> users)
    {
        // Header first, then one line per user; with no users only the header is printed.
        var message = Helper.GenererLigneCSV(_LOGIN, _NAME, _FIRST_NAME, _EMAIL, _ACTIVE, _IS_FROM_IDP) + Environment.NewLine;

        foreach (var user in users)
        {
            message += Helper.GenererLigneCSV(user.Login, user.NomUtilisateur, user.Prenom, user.Email, user.IsActif.ToString(), user.IsAD.ToString()) + Environment.NewLine;
        }

        // Trim removes the newline after the last line.
        Prompt.ShowInformation(message.Trim());
    }

    private static void ShowMessageClassique(List<Utilisateur> users)
    {
        var message = Traduction.rs_ListeDesUtilisateurs + " :" + Environment.NewLine;

        foreach (var user in users)
        {
            var login = "";
            var login2 = "";
            // Login is preferred; Email appears only when Login is empty, and with neither only
            // the names print, e.g. "Nom Prenom (login)".
            if (string.IsNullOrEmpty(user.Login) == false)
            {
                login = " (" + user.Login + ")";
            }
            else if (string.IsNullOrEmpty(user.Email) == false)
            {
                login2 = " (" + user.Email + ")";
            }

            message += user.NomUtilisateur + " " + user.Prenom + login + login2;
            message += Environment.NewLine;
        }

        // Trim drops the trailing newline; with no users only the title and colon remain.
        Prompt.ShowInformation(message.Trim());
    }
}
