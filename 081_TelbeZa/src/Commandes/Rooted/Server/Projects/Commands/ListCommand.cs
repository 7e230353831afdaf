/*
 * Defines the "list" subcommand, which prints the server's projects grouped by account name in the
 * format chosen with --format. The handler authenticates and opens a serialisation client to fetch
 * the accounts and the projects without an account. It also initialises an authentication client
 * and asks a licence persistence object for each account's projects. Results go into a dictionary
 * from account name to project names, leaving out accounts without projects and putting
 * accountless projects under the empty-string key. ShowListeProjet then routes the dictionary to
 * one of three writers; any failed fetch stops the command with ErreurDeTraitement.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Service.Authentification;
using System.Threading.Tasks;
using System.CommandLine;
using MyAdministrator.BI.Classe;
using System.Collections.Generic;
using TelbeZa.Helpers;
using MyException.FW.Classe;
using System;
using System.Linq;
using MyIdentity.BI.Service.Interface;
using System.Net.Http;
using System.CommandLine.Invocation;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using MyIdentity.Server.ServicePersistanceLicence;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using CommandLine;
using TelbeZa.BI.MyEnum;
using GalroVik.FW.Classe;
using MyAdministrator.BI.Service.Interface;
using MyIdentity.Service.Classe;
using TelbeZa.BI.Classe;

namespace TelbeZa.Commandes.Rooted.Server.Projects.Commands {
    internal static class ListCommand {
        /// <summary>
        /// These three names serve both as JSON property names and as CSV header columns, so
        /// renaming one changes both outputs.
        /// </summary>
        private const string _DATA = "Data";
        private const string _ACCOUNT = "Account";
        private const string _PROJECT = "Project";
        #region SETUP        

        public static void Generer(Command parent) {
            Command command = new(name: "list",
                                        description: Traduction.rs_cli_DescriptionCommandeListeProjet);

            command.AddOption(RootedOptions.OptFormatSortie);
            
            command.SetHandler(Appliquer);
            parent.AddCommand(command);

        }
        #endregion

        #region EXECUTION
        private static Task<int> Appliquer(InvocationContext context) {

            RetourAvecErreur<Authentification> retourAuth = Helper.VerifierAuthentificationServer();

            if (!retourAuth.TryGetRetour(out Authentification? auth)) {
                Prompt.ShowRetourAvecErreur(retourAuth);
                return Task.FromResult((int)ECodeRetour.ConnexionImpossible);
            }

            ConfigurationServeur serveurConfiguration = Helper.CreerConfigurationServeur(auth);

            using ServiceSerialisationClient dboSerialisation = new(serveurConfiguration, new ServiceSerialisationCallBackBouchon());
            RetourAvecErreur retourInitSerialisation = dboSerialisation.Initialiser(EnumProduit.TelbeZa, true);
            if (!retourInitSerialisation.IsOperationReussie) {
                Prompt.ShowRetourAvecErreur(retourInitSerialisation);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            RetourAvecErreur<List<ComptePresentation>> retourComptes = dboSerialisation.GetComptes();
            if (!retourComptes.TryGetRetour(out List<ComptePresentation>? comptes)) {
                Prompt.ShowRetourAvecErreur(retourComptes);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }


            using ServiceAuthentificationClient svcAuth = new(serveurConfiguration,new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);
            // Only an explicit KO result counts as failure here.
            var retourSvcAuth = svcAuth.Initialiser();
            if (retourSvcAuth.Resultat == EnumRetour.KO) {
                Prompt.ShowRetourAvecErreur(retourSvcAuth.ToRetourAvecErreur());
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            using IPersistanceLicenceSimple persistanceProjet = FabriquePersistanceLicenceSimple.Fabriquer(serveurConfiguration);


            // Keys are account names; Add throws if two accounts share a NomCompte, and an account
            // whose name is the empty string would clash with the accountless entry added below.
            Dictionary<string, List<string>> projetsComptes = [];

            foreach (ComptePresentation compte in comptes) {
                // A failure for any single account aborts the whole command, so no partial list is
                // printed.
                RetourAvecErreur<List<ProjectDTO>> retourProjets = persistanceProjet.GetProjectsByAccount(compte.Id);
                if (!retourProjets.TryGetRetour(out List<ProjectDTO>? projetsCompte)) {
                    Prompt.ShowRetourAvecErreur(retourProjets);
                    return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
                }
                if(projetsCompte.Count > 0) {
                    projetsComptes.Add(compte.NomCompte, projetsCompte.Select(p => p.Nom).ToList());
                }
            }
            
           RetourAvecErreur<List<ProjectDTO>> retourProjetSansCompte = dboSerialisation.GetProjetsSansCompte();
            if (!retourProjetSansCompte.TryGetRetour(out List<ProjectDTO>? projetsSansCompte)) {
                Prompt.ShowRetourAvecErreur(retourProjetSansCompte);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }
            
            if (projetsSansCompte.Count > 0) {
                // The empty key marks projects without an account; the classic view replaces it
                // with rs_PasDeCompte, while CSV and JSON write it as an empty string.
                projetsComptes.Add("", projetsSansCompte.Select(p=>p.Nom).ToList());
            }
            

            // Empty means no account has a project and there is no accountless project; a message
            // is printed instead of an empty listing, whatever the format.
            if (projetsComptes.Count == 0) {
                Prompt.ShowInformation(Traduction.rs_AucunProjetParametredSurServeur);
            } else {
                ShowListeProjet(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), projetsComptes);
            }
            return Task.FromResult((int)ECodeRetour.OK);
        
        }
        
        private static void ShowListeProjet(EnumFormatSortie sortie, Dictionary<string, List<string>> projetsComptes) {

            // Simple and any value not listed fall through to the classic text output; JSon and
            // PrettyJSon share one writer that differs only by indentation.
            switch (sortie) {
                case EnumFormatSortie.CSV:
                    ShowMessageCSV(projetsComptes);
                    break;
                case EnumFormatSortie.JSon:
                case EnumFormatSortie.PrettyJSon:
                    ShowMessageJSon(projetsComptes, sortie == EnumFormatSortie.PrettyJSon);
                    break;
                case EnumFormatSortie.Simple:
                default:
                    ShowMessageClassique(projetsComptes);
                    break;
            }
        }

        private static void ShowMessageJSon(Dictionary<string, List<string>> projetsComptes, bool isPretty)  {
           

            var options = new JsonWriterOptions {
                Indented = isPretty,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using var stream = new MemoryStream();
            using var writer = new Utf8JsonWriter(stream, options);
            
            // For one account A with projects p1 and p2 this produces
            // {"Data":[{"Account":"A","Project":["p1","p2"]}]}; accountless projects appear with
            // "Account":"".
            writer.WriteStartObject();
            writer.WriteStartArray(_DATA);
            foreach (var pair in projetsComptes) {
                writer.WriteStartObject();
                writer.WriteString(_ACCOUNT, pair.Key);
                writer.WriteStartArray(_PROJECT);
                foreach (var projet in pair.Value) {
                    writer.WriteStringValue(projet);
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
            // Flush pushes the writer's buffered bytes into the stream; without it ToArray could
            // return incomplete JSON.
            writer.Flush();

            Prompt.ShowInformation(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        }
        private static void ShowMessageCSV(Dictionary<string,List<string>> projetsComptes) {
            // One header row, then one row per project repeating its account, so account A with p1
            // and p2 gives two rows; Trim drops the final newline.
            string message = $"{Helper.GenererLigneCSV([_ACCOUNT, _PROJECT])}{System.Environment.NewLine}";

            foreach (var pair in projetsComptes) {
                foreach (var projet in pair.Value) {
                    message += $"{Helper.GenererLigneCSV([pair.Key, projet])}{System.Environment.NewLine}";

                }
            }
            Prompt.ShowInformation(message.Trim());
        }
        private static void ShowMessageClassique(Dictionary<string, List<string>> projetsComptes) {
            string message = $"{Traduction.rs_ListeProjet} :{System.Environment.NewLine}";

            foreach(var pair in projetsComptes) {
                // For account A with p1 and p2 this appends "A :", then " * p1" and " * p2" on
                // their own lines, then a newline before the next account.
                message += $"{(string.IsNullOrEmpty(pair.Key)?Traduction.rs_PasDeCompte:pair.Key)} :";

                foreach(var projet in pair.Value) {
                    message += $"{System.Environment.NewLine} * {projet}";
                }
                message += Environment.NewLine;
            }
            // Trim removes the trailing newline left by the last account.
            Prompt.ShowInformation(message.Trim());


        }
        #endregion
    }
}
