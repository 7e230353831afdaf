/*
 * Adds a "list" subcommand that prints an account's licence groups in the format chosen by the
 * shared output-format option. The handler checks the server account, initialises a serialisation
 * client for the Administrator product and loads the system account. It keeps only the groups
 * whose IsAD flag is set and, unless that set is empty, loads the account's licence categories
 * without the NonCalculable type. The groups and categories then go to one of three renderers. The
 * handler does all its work synchronously and wraps each exit code in a completed task. The client
 * is disposed by a using declaration when the method returns.
 */
using MyAdministrator.BI.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using static MyTranslation.FW.Traduction;
using Helper = TelbeZa.Helpers.Helper;

namespace TelbeZa.Commandes.Rooted.Licences.Groups.Commands
{
    internal static class ListCommand
    {
        /// <summary>
        /// Property names and fixed values written into the JSON output.
        /// </summary>
        private const string _DATA = "Data";
        private const string _NAME = "Name";
        private const string _LICENSES = "Licenses";
        private const string _INSIDE = "Inside";
        private const string _TYPE = "Type";
        private const string _MODE = "Mode";
        /// <summary>
        /// Written under the Mode key only for rented categories.
        /// </summary>
        private const string _RENT = "Rent";

        public static void Generer(Command parent)
        {
            Command command = new("list", rs_ListeDesGroupes);
            command.AddOption(RootedOptions.OptFormatSortie);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        private static Task<int> Appliquer(InvocationContext context)
        {
            // On fait cela pour être sûr que le serveur est connecté
            var retourAuth = Helper.VerifierAuthentificationServerCompte();
            if (!retourAuth.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAuth);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAuth);
            }

            (var authentification, var compteSysteme) = retourAuth.Retour;

            var configSaaS = Helper.CreerConfigurationServeur(authentification);
            // The using declaration disposes the client on every return path of Appliquer,
            // including the early error returns.
            using var serialClient = new ServiceSerialisationClient(configSaaS, new ServiceSerialisationCallBackBouchon());
            
            var retInit = serialClient.Initialiser(EnumProduit.Administrator);
            if (!retInit.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retInit);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            var retCompte = serialClient.GetCompteSysteme(compteSysteme.Id);
            if (!retCompte.TryGetRetour(out var compte))
            {
                Prompt.ShowRetourAvecErreur(retCompte);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            // When no group has IsAD set, the command reports this with the account name and
            // returns Success without fetching categories.
            List<GroupeSysteme> groupes = [.. compte.Groupes.Where(g => g.IsAD)];
            if (groupes.Count == 0)
            {
                Prompt.ShowInformation(string.Format(rs_AucunGroupeLicenceReferencedPourCompteX, compteSysteme.NomCompte));
                return Task.FromResult((int)EnumCodeRetourCommand.Success);
            }

            var retourCategoriesCompte = serialClient.GetCategoriesDuCompte(compteSysteme.Id);
            if (!retourCategoriesCompte.TryGetRetour(out var categoriesCompte))
            {
                Prompt.ShowRetourAvecErreur(retourCategoriesCompte);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            // Each category is copied into a new CategorieSysteme built from its rent flag, type,
            // Inside value and editor key and name. This one list supplies the licence entries in
            // JSON and, in the same order, the columns in CSV.
            List<CategorieSysteme> categories = [.. categoriesCompte.Where(c => c.Type != EnumLicence.NonCalculable).Select(c => new CategorieSysteme(c.IsLocatif, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside))];
            ShowListeUsers(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), groupes, categories);

            return Task.FromResult((int)EnumCodeRetourCommand.Success);
        }

        private static void ShowListeUsers(EnumFormatSortie sortie, List<GroupeSysteme> groupes, List<CategorieSysteme> categoriesCompte)
        {
            // Simple, and any value not matched above, falls through to the plain list of names,
            // which ignores the categories.
            switch (sortie)
            {
                case EnumFormatSortie.CSV:
                    ShowMessageCSV(groupes, categoriesCompte);
                    break;

                case EnumFormatSortie.JSon:
                case EnumFormatSortie.PrettyJSon:
                    ShowMessageJSon(groupes, categoriesCompte, sortie == EnumFormatSortie.PrettyJSon);
                    break;

                case EnumFormatSortie.Simple:
                default:
                    ShowMessageClassique(groupes);
                    break;
            }
        }

        private static void ShowMessageJSon(List<GroupeSysteme> groupes, List<CategorieSysteme> categoriesCompte, bool isPretty)
        {
            var opts = new JsonWriterOptions
            {
                Indented = isPretty,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };

            using var Stream = new MemoryStream();
            using var Writer = new Utf8JsonWriter(Stream, opts);

            // Resulting shape:
            // {"Data":[{"Name":n,"Licenses":[{"Type":t,"Mode":"Rent","Inside":editor}]}]}, where
            // Mode and Inside appear only when they apply.
            Writer.WriteStartObject();
            Writer.WriteStartArray(_DATA);
            foreach (var groupe in groupes)
            {
                Writer.WriteStartObject();
                Writer.WriteString(_NAME, groupe.Nom);

                Writer.WriteStartArray(_LICENSES);
                foreach (var catCompte in categoriesCompte)
                {
                    // Only categories the group belongs to are written, so a group with none gets
                    // an empty Licenses array.
                    if (groupe.IsGroupeOf(catCompte))
                    {
                        Writer.WriteStartObject();

                        var type = EnumDroitsLicenceHelper.GetFormattedLibelle(catCompte.Type);
                        Writer.WriteString(_TYPE, type);
                        if (catCompte.IsRent)
                        {
                            Writer.WriteString(_MODE, _RENT);
                        }
                        if (catCompte.Inside != EnumInside.Non)
                        {
                            Writer.WriteString(_INSIDE, catCompte.InsideEditorName);
                        }

                        Writer.WriteEndObject();
                    }
                }
                Writer.WriteEndArray();

                Writer.WriteEndObject();
            }
            Writer.WriteEndArray();
            Writer.WriteEndObject();
            // Flush pushes the writer's buffered bytes into the stream; without it ToArray could
            // return incomplete JSON.
            Writer.Flush();
            Prompt.ShowInformation(Encoding.UTF8.GetString(Stream.ToArray()));
        }

        private static void ShowMessageCSV(List<GroupeSysteme> groupes, List<CategorieSysteme> categoriesCompte)
        {
            // The header is Name followed by one column per category, labelled with the formatted
            // type, then " Rent" if rented, then the editor name in parentheses if Inside is not
            // Non; a rented Inside category of type label "T" with editor "E" becomes "T Rent
            // (E)".
            List<string> titles = [_NAME];
            foreach (var cat in categoriesCompte)
            {
                string type = EnumDroitsLicenceHelper.GetFormattedLibelle(cat.Type);
                if (cat.IsRent)
                {
                    type += " Rent";
                }
                if (cat.Inside != EnumInside.Non)
                {
                    type = $"{type} ({cat.InsideEditorName})";
                }
                titles.Add(type);
            }
            string header = Helper.GenererLigneCSV([.. titles]) + Environment.NewLine;

            string content = "";
            foreach (var groupe in groupes)
            {
                // Each row is the group name followed by bool.ToString() for each category, "True"
                // or "False", in the same order as the header columns.
                List<string> content2 = [groupe.Nom];
                foreach (var cat in categoriesCompte)
                    content2.Add(groupe.IsGroupeOf(cat).ToString());

                content += Helper.GenererLigneCSV([.. content2]) + Environment.NewLine;
            }

            // Trim drops the final newline left after the last row.
            Prompt.ShowInformation((header + content).Trim());
        }

        private static void ShowMessageClassique(List<GroupeSysteme> groupes)
        {
            // Prints the translated groups label, then one group name per line.
            string message = $"{rs_Groupes} :{Environment.NewLine}";

            foreach (var group in groupes)
            {
                message += group.Nom + Environment.NewLine;
            }

            Prompt.ShowInformation(message.Trim());
        }
    }
}
