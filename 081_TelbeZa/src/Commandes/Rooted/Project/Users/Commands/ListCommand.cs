/*
 * Registers a "list" subcommand that prints the users of the authenticated project in the format
 * chosen by the shared output-format option. It runs the same sequence as the other user commands:
 * authenticate (301 on failure), configure, initialize persistence and load users (500 on
 * failure). It then sorts the users and hands them to one of three renderers. CSV and JSON use the
 * same field-name constants, so both show the same six fields in the same order. The plain-text
 * form shows only the names plus either the login or the email.
 */
using System.CommandLine;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using MyTranslation.FW;
using Helper = TelbeZa.Helpers.Helper;

namespace TelbeZa.Commandes.Rooted.Project.Users.Commands;

static class ListCommand
{
    /// <summary>
    /// Field names serve as both the JSON keys and the CSV header, so renaming one changes both
    /// outputs.
    /// </summary>
    private const string _DATA = "Data";
    private const string _NAME = "Name";
    private const string _FIRST_NAME = "FirstName";
    private const string _LOGIN = "Login";
    private const string _EMAIL = "Email";
    private const string _ACTIVE = "Active";
    private const string _IS_FROM_IDP = "IsFromIDP";

    public static void Generer(Command parent)
    {
        Command command = new("list", Traduction.rs_ListeDesUtilisateurs);
        // The format option is a shared instance from RootedOptions, so its values and default are
        // set there.
        command.AddOption(RootedOptions.OptFormatSortie);
        command.SetHandler(Appliquer);
        parent.AddCommand(command);
    }

    private static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        RetourAvecErreur<(Authentification? authentification, InfoCompte? infoCompte)> retour =
            Helper.VerifierAuthentificationProjet();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return Task.FromResult(301);
        }

        (Authentification authentification, InfoCompte infoCompte) = retour.Retour;

        ConfigurationServeur config = Helper.CreerConfigurationServeur(authentification);

        PersistanceProjetClient persistanceProjet =
            FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, authentification.Projet, infoCompte);
        RetourAvecErreur retourInit =
            persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), authentification.LoginProjet);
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

            // The format is read only after users load successfully, so load errors are reported
            // the same way whatever format is requested.
            EnumFormatSortie sortie = context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie);

            // Users are sorted by login, then by last name, then by first name with the default
            // string comparer: users with logins "b" and "a" print "a" first, and equal logins are
            // ordered by last name.
            ShowListeUsers(sortie, persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.OrderBy(u => u.Login)
                .ThenBy(c => c.NomUtilisateur).ThenBy(u => u.Prenom).ToList());

            return Task.FromResult(0);
        }
        finally
        {
            persistanceProjet.Deconnecter(true);
        }
    }

    private static void ShowListeUsers(EnumFormatSortie sortie, List<Utilisateur> users)
    {
        // PrettyJSon and JSon share one writer and differ only in indentation; any other value
        // falls back to the plain-text listing.
        switch (sortie)
        {
            case EnumFormatSortie.CSV:
                ShowMessageCSV(users);
                break;
            case EnumFormatSortie.PrettyJSon:
            case EnumFormatSortie.JSon:
                ShowMessageJSon(users, sortie == EnumFormatSortie.PrettyJSon);
                break;
            default:
                ShowMessageClassique(users);
                break;
        }
    }

    private static void ShowMessageJSon(List<Utilisateur> users, bool isPretty)
    {
        JsonWriterOptions options = new JsonWriterOptions { Indented = isPretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        using MemoryStream stream = new MemoryStream();
        using Utf8JsonWriter writer = new Utf8JsonWriter(stream, options);

        // Output shape is an object with a "Data" array of user objects; Active and IsFromIDP are
        // written as the strings "True" or "False" from bool.ToString, not as JSON booleans.
        writer.WriteStartObject();
        writer.WriteStartArray(_DATA);
        foreach (Utilisateur user in users)
        {
            writer.WriteStartObject();
            writer.WriteString(_LOGIN, user.Login);
            writer.WriteString(_NAME, user.NomUtilisateur);
            writer.WriteString(_FIRST_NAME, user.Prenom);
            writer.WriteString(_EMAIL, user.Email);
            writer.WriteString(_ACTIVE, user.IsActif.ToString());
            writer.WriteString(_IS_FROM_IDP, user.IsAD.ToString());
            writer.WriteEndObject();
        }
        writer.WriteEndArray();
        writer.WriteEndObject();
        // Flush pushes the writer's buffered bytes into the memory stream; without it, ToArray
        // could return incomplete JSON.
        writer.Flush();


        // The stream holds UTF-8 bytes, so they are decoded with the same encoding before display.
        string jsonString = Encoding.UTF8.GetString(stream.ToArray());

        Prompt.ShowInformation(jsonString);
    }

    private static void ShowMessageCSV(List<Utilisateur> users)
    {
        // The header row is built from the same constants as the JSON keys, followed by one row
        // per user; every row ends with a newline.
        string message = Helper.GenererLigneCSV(_LOGIN, _NAME, _FIRST_NAME, _EMAIL, _ACTIVE, _IS_FROM_IDP) + Environment.NewLine;

        foreach (Utilisateur user in users)
        {
            message += Helper.GenererLigneCSV(user.Login, user.NomUtilisateur, user.Prenom, user.Email, user.IsActif.ToString(),
                            user.IsAD.ToString()) + Environment.NewLine;
        }

        // Trim removes the trailing newline after the last row, and also any leading or trailing
        // whitespace in the first or last field.
        Prompt.ShowInformation(message.Trim());
    }

    private static void ShowMessageClassique(List<Utilisateur> users)
    {
        string message = $"{Traduction.rs_ListeDesUtilisateurs} :{Environment.NewLine}";
        foreach (Utilisateur user in users)
        {
            string login = "";
            string email = "";
            if (!string.IsNullOrEmpty(user.Login))
            {
                login = $" ({user.Login})";
            }
            else if (!string.IsNullOrEmpty(user.Email))
            {
                email = $" ({user.Email})";
            }

            message += $"{user.NomUtilisateur} {user.Prenom}{login}{email}";
            message += Environment.NewLine;
        }

        // Trim drops the final newline; with no users, only the title line remains.
        Prompt.ShowInformation(message.Trim());
    }
}
