/*
 * Adds an "import" subcommand that creates or updates licence groups from a semicolon-separated
 * file and can then publish users. The handler checks the server account, builds a serialisation
 * client, initialises it for the Administrator product and loads the system account. It then reads
 * the file, splits each line into columns and passes the rows to ImportGroupeLicence, which
 * validates them before importing. Each failing step shows its error and returns its own exit
 * code, and the client is disposed in a finally block whichever path is taken.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using TelbeZa.Helpers;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using static MyTranslation.FW.Traduction;

namespace TelbeZa.Commandes.Rooted.Licences.Groups.Commands
{
    internal static class ImportCommand
    {
        /// <summary>
        /// Required, so a call without --file is rejected at parse time before Appliquer runs.
        /// </summary>
        private static readonly Option<string> _OptFile = new("--file", rs_FichierCSV) { IsRequired = true };
        /// <summary>
        /// Defaults to false; when true the import type becomes AjoutEtMAJ (add and update existing
        /// groups) instead of Ajout (add only).
        /// </summary>
        private static readonly Option<bool> _OptIsUpdate = new("--isUpdate", () => false, rs_MettreAJourGroupesExistants) { IsRequired = false };
        /// <summary>
        /// Defaults to false; when true a publication step runs after a successful import.
        /// </summary>
        private static readonly Option<bool> _OptIsPublish = new("--publish", () => false, rs_Publier) { IsRequired = false };

        public static void Generer(Command parent)
        {
            Command command = new("import", rs_AjouterModifierGroupesIdPDepuisFichierCsv);
            command.AddOption(_OptFile);
            command.AddOption(_OptIsUpdate);
            command.AddOption(_OptIsPublish);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        private static async Task<int> Appliquer(InvocationContext context)
        {
            // The ?? "" only guards the type; because the option is required, a value is expected
            // here.
            string fileImport = context.ParseResult.GetValueForOption(_OptFile) ?? "";
            bool isUpdate = context.ParseResult.GetValueForOption(_OptIsUpdate);

            // On success Retour holds the authentication and the system account, both needed
            // below; on failure the command ends with ErreurAuth rather than ErreurAvecMessage.
            var retourAuth = Helper.VerifierAuthentificationServerCompte();
            if (!retourAuth.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAuth);
                return (int)EnumCodeRetourCommand.ErreurAuth;
            }

            (var authentification, var compteSysteme) = retourAuth.Retour;

            var configSaaS = Helper.CreerConfigurationServeur(authentification);
            var serialClient = new ServiceSerialisationClient(configSaaS, new ServiceSerialisationCallBackBouchon());

            // Every return after the client is created passes through the finally block, so the
            // client is disposed on success and on each error exit.
            try
            {
                // Initialisation comes before any other call on the client; the account lookup
                // below depends on it.
                var retInit = serialClient.Initialiser(EnumProduit.Administrator);
                if (!retInit.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retInit);
                    return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                }

                var retCompte = serialClient.GetCompteSysteme(compteSysteme.Id);
                if (!retCompte.TryGetRetour(out var compte))
                {
                    Prompt.ShowRetourAvecErreur(retCompte);
                    return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                }


                // Obtention du fichier CSV
                List<List<string>> lignes = [];
                (bool erreur, IEnumerable<string> lignes) retour = FileHelper.LireLigne(fileImport, Encoding.Default);
                // The import stops with a file-not-found error when the first tuple element is
                // false or no lines came back.
                if (!retour.erreur || retour.lignes == null)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(new FileNotFoundException()));
                    return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                }

                foreach (string ligne in retour.lignes)
                {
                    // A plain split with no quote handling, so "Grp;A;B" gives three columns, a
                    // field that contains ';' is cut in two, and an empty line becomes one empty
                    // column.
                    string[] columns = ligne.Split(";");
                    lignes.Add([.. columns]);
                }


                // Importer les groupes de licences depuis le fichier CSV
                EnumTypeImport typeImport = isUpdate ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout;
                // The importer receives the same config, client and account used above, together
                // with the add or add-and-update mode.
                var import = new ImportGroupeLicence(configSaaS, serialClient, compte, typeImport);

                // Validation and transformation must run before Importer, which works on the rows
                // prepared here; invalid rows stop the command before anything is imported.
                var retCSV = import.VerifierEtTransformerLignes(lignes);
                if (!retCSV.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retCSV);
                    return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                }

                var retImport = import.Importer();
                // Only an Erreurs result ends the command; any other Resultat value continues to
                // publication and success.
                if (EnumRetour.Erreurs == retImport.Resultat)
                {
                    Prompt.ShowRetourAvecErreur(retImport.ToRetourAvecErreur());
                    return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                }

                // Publier
                if (context.ParseResult.GetValueForOption(_OptIsPublish))
                {
                    // The account is read again instead of reusing compte, so publication works
                    // from the server state after the import.
                    var retCompte2 = serialClient.GetCompteSysteme(compteSysteme.Id);
                    if (!retCompte2.TryGetRetour(out var compte2))
                    {
                        Prompt.ShowRetourAvecErreur(retCompte2);
                        return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                    }

                    // This is the only awaited call in the handler.
                    var retPub = await Helper.PublierUtilisateurs(serialClient, compte2);
                    if (!retPub.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retPub);
                        return (int)EnumCodeRetourCommand.ErreurAvecMessage;
                    }
                }
                Prompt.ShowInformation(rs_ligneCommandeSucces);
                return (int)EnumCodeRetourCommand.Success;
            }
            finally
            {
                serialClient?.Dispose();
            }
        }
    }
}
