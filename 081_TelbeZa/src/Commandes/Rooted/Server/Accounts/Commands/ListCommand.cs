/*
 * Registers a "list" command that prints every license account configured on the server, in the
 * format chosen by the output option. The handler checks server authentication, initialises a
 * serialisation service client and fetches the accounts. ShowListeCompte then routes the list to a
 * JSON, CSV or plain text writer. The constants give both the JSON property names and the CSV
 * header columns, so the two formats share the same field names.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using TelbeZa.BI.MyEnum;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using System.Text.Json;
using System.Text.Encodings.Web;
using MyIdentity.Service.Classe;
using MyAdministrator.BI.Classe;
using MyIdentity.BI.MyEnum;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.Commands
{
    internal static class ListCommand
    {
        #region Field
        // Constante pour le format JSon
        private const string _DATA        = "Data";
        private const string _ACCOUNT     = "Account";
        private const string _LICENCE_KEY = "LicenceKey";
        private const string _EDITION     = "Edition";
        #endregion

        #region Command

        /// <summary>
        /// Génère la command list
        /// </summary>
        public static void Generer(Command parent)
        {
            // The output format option is shared from RootedOptions, so its values are defined
            // there, not in this command.
            Command command = new("list", MyTranslation.FW.Traduction.rs_cli_DescriptionCommandeListerCompteLicence);
            command.AddOption(RootedOptions.OptFormatSortie);
            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        /// <summary>
        /// Execut la command list
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            // No step here awaits, so the handler returns completed tasks through Task.FromResult
            // instead of being async.
            RetourAvecErreur<Authentification> retour = Helper.VerifierAuthentificationServer();
            if (retour.TryGetRetour(out Authentification? authent) == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return Task.FromResult(TelbeZaConstante.CodeErreur.SERVER_CHANGEONGLET_ERREUR);
            }

            // Serveur à contacter
            ConfigurationServeur configServeur = Helper.CreerConfigurationServeur(authent);
            using ServiceSerialisationClient serialisationServiceClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            // Initialisation precedes GetComptes; if it fails, the using declaration still
            // disposes the client when the method returns.
            RetourAvecErreur result = serialisationServiceClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
            if (result.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(result);
                return Task.FromResult(TelbeZaConstante.CodeErreur.GENERIQUE);
            }

            RetourAvecErreur<List<ComptePresentation>> resultComptes = serialisationServiceClient.GetComptes();
            if (resultComptes.TryGetRetour(out List<ComptePresentation>? comptes) == false)
            {
                Prompt.ShowRetourAvecErreur(resultComptes);
                return Task.FromResult(TelbeZaConstante.CodeErreur.GENERIQUE);
            }

            // Pas de comptes
            if (comptes.Count == 0)
            {
                // An empty list prints a plain information message whatever format was requested,
                // so JSON or CSV consumers receive no structured output in that case.
                Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_AucunCompteParametredSurServeur);
            }
            else
            {
                // Affichage en fonction de l'option
                ShowListeCompte(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), comptes);
            }

            return Task.FromResult(TelbeZaConstante.CodeErreur.SUCCES);
        }

        /// <summary>
        /// Méthode de variation du format d'affichage
        /// </summary>
        /// <param name="sortie">Option</param>
        /// <param name="projetsComptes">Comptes</param>
        private static void ShowListeCompte(EnumFormatSortie sortie, List<ComptePresentation> projetsComptes)
        {
            // JSon and PrettyJSon share one writer and differ only by indentation; any value not
            // listed falls back to the simple text form, like Simple itself.
            switch (sortie)
            {
                case EnumFormatSortie.CSV: ShowMessageCSV(projetsComptes); break;
                case EnumFormatSortie.Simple: ShowMessageClassique(projetsComptes); break;
                case EnumFormatSortie.JSon:
                case EnumFormatSortie.PrettyJSon: ShowMessageJSon(projetsComptes, sortie == EnumFormatSortie.PrettyJSon); break;
                default: ShowMessageClassique(projetsComptes); break;
            }
        }

        /// <summary>
        /// Affichage en JSon
        /// </summary>
        /// <param name="comptes">Comptes</param>
        /// <param name="isPretty">Prétifié</param>
        private static void ShowMessageJSon(List<ComptePresentation> comptes, bool isPretty)
        {
            JsonWriterOptions jsonOptions = new()
            {
                Indented = isPretty,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };

            using MemoryStream memoryStream = new();
            using Utf8JsonWriter writer = new(memoryStream, jsonOptions);

            // Output shape: {"Data":[{"Account":..., "LicenceKey":..., "Edition":...}, ...]}, with
            // one object per account in list order.
            writer.WriteStartObject();
            writer.WriteStartArray(_DATA);
            foreach (ComptePresentation compte in comptes)
            {
                writer.WriteStartObject();
                writer.WriteString(_ACCOUNT, compte.NomCompte);
                writer.WriteString(_LICENCE_KEY, compte.CleLicence);
                // The edition is written as the label from EnumEditionProduitHelper, not as its
                // numeric value.
                writer.WriteString(_EDITION, EnumEditionProduitHelper.GetLibelle(compte.Edition));
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
            // Flush pushes the buffered bytes into the memory stream; without it, the string read
            // below could be incomplete or empty.
            writer.Flush();

            Prompt.ShowInformation(System.Text.Encoding.UTF8.GetString(memoryStream.ToArray()));
        }

        /// <summary>
        /// Affichage en CSV
        /// </summary>
        /// <param name="comptes">Comptes</param>
        private static void ShowMessageCSV(List<ComptePresentation> comptes)
        {
            // Header
            string sortie = $"{Helper.GenererLigneCSV(_ACCOUNT, _LICENCE_KEY, _EDITION)}{Environment.NewLine}";

            // Body
            foreach (ComptePresentation compte in comptes)
            {
                // Each row goes through Helper.GenererLigneCSV, the same routine as the header, so
                // the column order is account, license key, edition.
                sortie += $"{Helper.GenererLigneCSV(compte.NomCompte, compte.CleLicence, EnumEditionProduitHelper.GetLibelle(compte.Edition))}{Environment.NewLine}";
            }

            // Trim removes the newline appended after the last row.
            Prompt.ShowInformation(sortie.Trim());
        }

        /// <summary>
        /// Affichage classique
        /// </summary>
        /// <param name="comptes">Liste des comptes à afficher</param>
        private static void ShowMessageClassique(List<ComptePresentation> comptes)
        {
            // A heading line is followed, for each account, by its name with the license key in
            // parentheses and then an indented line with the translated edition caption and label;
            // for example, account A with key K prints "A (K)" and then the edition line.
            string sortie = $"{MyTranslation.FW.Traduction.rs_cli_ListeComptes} :{Environment.NewLine}";

            // Affichage des informations
            foreach (ComptePresentation compte in comptes)
            {
                sortie += $"{compte.NomCompte} ({compte.CleLicence}){Environment.NewLine}";
                sortie += $" {MyTranslation.FW.Traduction.rs_Edition} : {EnumEditionProduitHelper.GetLibelle(compte.Edition)}{Environment.NewLine}";
            }

            // Trim drops the final newline; the leading space of each edition line sits inside the
            // text, so it is kept.
            Prompt.ShowInformation(sortie.Trim());
        }

        #endregion
    }
}
