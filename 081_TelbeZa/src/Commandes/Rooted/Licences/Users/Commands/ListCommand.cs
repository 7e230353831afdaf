/*
 * Prints the licence users of the signed-in account in the output format chosen by the shared
 * format option. After authenticating and initialising the serialisation client, the handler loads
 * the account's users and its licence categories. It drops categories whose Type is AUCUN and
 * passes the rest to a format-specific writer. The JSON and CSV writers walk the same category
 * list in the same order. JSON lists only the categories a user belongs to, while CSV gives one
 * True/False column per category. An account with no users prints an informational message and
 * exits with success.
 */
using MyAdministrator.BI.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Interface;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Commandes.Rooted.Licences.Users;
using TelbeZa.Helpers;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using GalroVik.FW.Classe;
using MyTranslation.FW;
using System.Text.Json;
using System.Text.Encodings.Web;
using MyIdentity.BI.MyEnum;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands
{
    internal static class ListCommand
    {
        /// <summary>
        /// Property names shared by the JSON keys and the fixed CSV header cells, so both formats
        /// label the same fields the same way. _RENT is a value, written under _MODE.
        /// </summary>
        const string _DATA = "Data";
        const string _NAME = "Name";
        const string _FIRST_NAME = "FirstName";
        const string _LOGIN = "Login";
        const string _EMAIL = "Email";
        const string _ACTIVE = "Active";
        const string _BLOCKED = "Blocked";
        const string _PROJECT_CREATOR = "ProjectCreator";
        const string _IS_FROM_IDP = "IsFromIDP";
        const string _LICENSES = "Licenses";
        const string _INSIDE = "Inside";
        const string _TYPE = "Type";
        const string _MODE = "Mode";
        const string _RENT = "Rent";

        public static void Generer(Command parent)
        {
            Command cmd = new Command("list", Traduction.rs_ListeDesUtilisateurs);
            cmd.AddOption(RootedOptions.OptFormatSortie);

            cmd.SetHandler(Appliquer);

            parent.AddCommand(cmd);
        }

        /// <summary>
        /// Synchronous work wrapped in Task.FromResult to fit the handler signature. The auth
        /// failure returns ConnexionSerialisation; the other failures return Operation.
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            var retourVerif = Helper.VerifierAuthentificationServerCompte();
            if (!retourVerif.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourVerif);
                return Task.FromResult((int)EExitCode.ConnexionSerialisation);
            }

            var (authentification, compte) = retourVerif.Retour;
            var configuration = Helper.CreerConfigurationServeur(authentification);

            using var serialClient = new ServiceSerialisationClient(configuration, new ServiceSerialisationCallBackBouchon());
            var retourInit = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa);
            if (!retourInit.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourInit);
                return Task.FromResult((int)EExitCode.Operation);
            }

            var retourGet = serialClient.GetCompteSysteme(compte.Id);
            if (!retourGet.TryGetRetour(out CompteSysteme compteSysteme))
            {
                Prompt.ShowRetourAvecErreur(retourGet);
                return Task.FromResult((int)EExitCode.Operation);
            }

            // With no users the command returns Succes early and never calls
            // GetCategoriesDuCompte.
            if (compteSysteme.Utilisateurs.Count == 0)
            {
                Prompt.ShowInformation(string.Format(Traduction.rs_AucunUtilisateurLicenceReferencedPourCompteX, compte.NomCompte));
                return Task.FromResult((int)EExitCode.Succes);
            }

            var retourCategories = serialClient.GetCategoriesDuCompte(compte.Id);
            if (!retourCategories.TryGetRetour(out var categories))
            {
                Prompt.ShowRetourAvecErreur(retourCategories);
                return Task.FromResult((int)EExitCode.Operation);
            }

            // Categories of type AUCUN are excluded, so they give neither a CSV column nor a JSON
            // licence entry. The rest are rebuilt as new CategorieSysteme objects.
            List<CategorieSysteme> categoriesCompte = categories
                                                        .Where(c => c.Type != EnumLicence.AUCUN)
                                                        .Select(c => new CategorieSysteme(c.IsLocatif, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside))
                                                        .ToList();

            ShowListeUsers(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), compteSysteme.Utilisateurs, categoriesCompte);

            return Task.FromResult((int)EExitCode.Succes);
        }

        private static void ShowListeUsers(EnumFormatSortie sortie, List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte)
        {
            // Any format value not matched above, including Simple, falls back to the plain name
            // list, which ignores categories.
            switch (sortie)
            {
                case EnumFormatSortie.CSV:
                    ShowMessageCSV(users, categoriesCompte);
                    break;

                case EnumFormatSortie.JSon:
                case EnumFormatSortie.PrettyJSon:
                    ShowMessageJSon(users, categoriesCompte, isPretty: sortie == EnumFormatSortie.PrettyJSon);
                    break;

                case EnumFormatSortie.Simple:
                default:
                    ShowMessageClassique(users);
                    break;
            }
        }

        private static void ShowMessageJSon(List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte, bool isPretty)
        {
            var options = new JsonWriterOptions
            {
                Indented = isPretty,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using MemoryStream stream = new();
            using var writer = new Utf8JsonWriter(stream, options);

            writer.WriteStartObject();
            writer.WriteStartArray(_DATA);
            foreach (var user in users)
            {
                writer.WriteStartObject();
                writer.WriteString(_NAME, user.Nom);
                writer.WriteString(_FIRST_NAME, user.Prenom);
                writer.WriteString(_LOGIN, user.Login);
                writer.WriteString(_EMAIL, user.Email);
                writer.WriteBoolean(_ACTIVE, user.IsActif);
                writer.WriteBoolean(_BLOCKED, user.IsLocked);
                writer.WriteBoolean(_PROJECT_CREATOR, user.IsCreationProjet);
                writer.WriteBoolean(_IS_FROM_IDP, user.IsAD);
                writer.WriteStartArray(_LICENSES);

                // Only categories the user belongs to, as decided by HasGroupeOf, are written. A
                // user with none gets an empty Licenses array.
                foreach (var category in categoriesCompte)
                {
                    if (user.HasGroupeOf(category))
                    {
                        writer.WriteStartObject();
                        string licence = EnumDroitsLicenceHelper.GetFormattedLibelle(category.Type);
                        writer.WriteString(_TYPE, licence);
                        // Mode is written only for rent categories, and Inside only when Inside is
                        // not Non. Otherwise these keys are left out of the object rather than
                        // written as null.
                        if (category.IsRent)
                        {
                            writer.WriteString(_MODE, _RENT);
                        }
                        if (category.Inside != EnumInside.Non)
                        {
                            writer.WriteString(_INSIDE, category.InsideEditorName);
                        }
                        writer.WriteEndObject();
                    }
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
            // Flushing pushes the writer's buffered bytes into the stream. Without it, ToArray
            // could return incomplete JSON.
            writer.Flush();

            Prompt.ShowInformation(Encoding.UTF8.GetString(stream.ToArray()));
        }

        private static void ShowMessageCSV(List<UtilisateurSysteme> users, List<CategorieSysteme> categoriesCompte)
        {
            // The header has eight fixed columns plus one per category, in categoriesCompte order.
            // For example, a rent category with an inside editor named E is labelled "<formatted
            // licence> Rent (E)".
            List<string> enTete = [_NAME, _FIRST_NAME, _LOGIN, _EMAIL, _ACTIVE, _BLOCKED, _PROJECT_CREATOR, _IS_FROM_IDP];
            foreach (CategorieSysteme categorie in categoriesCompte)
            {
                string licence = EnumDroitsLicenceHelper.GetFormattedLibelle(categorie.Type);
                if (categorie.IsRent)
                {
                    licence += " Rent";
                }
                if (categorie.Inside != EnumInside.Non)
                {
                    licence = licence + " (" + categorie.InsideEditorName + ")";
                }
                enTete.Add(licence);
            }
            string rs = Helper.GenererLigneCSV([.. enTete]) + Environment.NewLine;

            foreach (var user in users)
            {
                List<string> infos = [user.Nom, user.Prenom, user.Login, user.Email, user.IsActif.ToString(), user.IsLocked.ToString(), user.IsCreationProjet.ToString(), user.IsAD.ToString()];
                // Each user row adds one True/False cell per category in the same order as the
                // header, so cells line up with their licence columns.
                foreach (var license in categoriesCompte)
                {
                    infos.Add(user.HasGroupeOf(license).ToString());
                }
                rs += Helper.GenererLigneCSV([.. infos]) + Environment.NewLine;
            }
            // Trim removes the trailing newline left by the last row.
            Prompt.ShowInformation(rs.Trim());
        }

        private static void ShowMessageClassique(List<UtilisateurSysteme> users)
        {
            // One line per user, in the form "Nom Prenom (Login)", under a translated heading.
            string rs = Traduction.rs_Utilisateurs + " :" + Environment.NewLine;
            foreach (var user in users)
            {
                rs += user.Nom + " " + user.Prenom + " (" + user.Login + ")" + Environment.NewLine;
            }
            Prompt.ShowInformation(rs.Trim());
        }
    }
}
