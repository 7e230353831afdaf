/*
 * Adds user licences to the signed-in account from a semicolon-separated file, and can also update
 * existing users and publish the result. The handler runs in a fixed order, and each step stops
 * with an error exit code when it fails. First it checks authentication and initialises the
 * serialisation client. Next it loads the account's CompteSysteme and splits the file into rows of
 * cells. ImportUsersLicence then checks and transforms those rows before it imports them. The same
 * client and account snapshot feed both the import and the optional publish step, and the client
 * is disposed on every return path.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Interface;
using TelbeZa.Commandes.Rooted.Licences.Users;
using TelbeZa.Helpers;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.Classe;
using GalroVik.FW.Cryptage;
using MyException.FW.Interface;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands
{
    internal static class ImportCommand
    {
        /// <summary>
        /// The CSV path is required, so the parser rejects the command when --file is missing,
        /// before Appliquer runs.
        /// </summary>
        private readonly static Option<string> _OptFile = new Option<string>("--file", Traduction.rs_FichierCSV)
        {
            IsRequired = true
        };

        /// <summary>
        /// Defaults to false, which gives an add-only import. When true, the import type becomes
        /// AjoutEtMAJ.
        /// </summary>
        private readonly static Option<bool> _OptIsUpdate = new Option<bool>("--isUpdate", () => false, Traduction.rs_MettreAJourUtilisateursExistants)
        {
            IsRequired = false
        };

        /// <summary>
        /// Defaults to false. When true, users are published after a successful import, using a
        /// freshly reloaded account.
        /// </summary>
        private readonly static Option<bool> _OptIsPublish = new Option<bool>("--publish", () => false, Traduction.rs_Publier)
        {
            IsRequired = false
        };

        /// <summary>
        /// Registers the "import" subcommand under the given parent command, with its three options
        /// and its asynchronous handler.
        /// </summary>
        public static void Generer(Command parent)
        {
            var cmd = new Command("import", Traduction.rs_AjouterUtilisateursDepuisFichierCsv);
            cmd.AddOption(_OptFile);
            cmd.AddOption(_OptIsUpdate);
            cmd.AddOption(_OptIsPublish);

            cmd.SetHandler(Appliquer);

            parent.AddCommand(cmd);
        }

        private static async Task<int> Appliquer(InvocationContext context)
        {
            // The option is required, so the ?? "" only satisfies the nullable type. An empty path
            // would still reach LireLigne and fail there.
            string pValue = context.ParseResult.GetValueForOption(_OptFile) ?? "";
            bool isUpdate = context.ParseResult.GetValueForOption(_OptIsUpdate);
            // An authentication failure gets its own exit code, ConnexionSerialisation. Every
            // later failure returns Operation.
            var retourVerif = Helper.VerifierAuthentificationServerCompte();
            if (!retourVerif.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourVerif);
                return (int)EExitCode.ConnexionSerialisation;
            }

            var (authentification, compte) = retourVerif.Retour;
            var configuration = Helper.CreerConfigurationServeur(authentification);

            // The using declaration disposes the client when the method returns, including on each
            // early error return below.
            using var serialClient = new ServiceSerialisationClient(configuration, new ServiceSerialisationCallBackBouchon());
            var retourInit = serialClient.Initialiser(EnumProduit.TelbeZa);
                if (!retourInit.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInit);
                    return (int)EExitCode.Operation;
                }

            var retourGet = serialClient.GetCompteSysteme(compte.Id);
            if (!retourGet.TryGetRetour(out CompteSysteme compteSysteme))
            {
                Prompt.ShowRetourAvecErreur(retourGet);
                return (int)EExitCode.Operation;
            }

            List<List<string>> structure = new List<List<string>>();
            (bool, IEnumerable<string> Lignes) fichier = FileHelper.LireLigne(pValue, Encoding.Default);
            // A false flag and a null line sequence are both reported as a FileNotFoundException,
            // whatever the actual cause was.
            if (!fichier.Item1 || fichier.Lignes == null)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(new FileNotFoundException()));
                return (int)EExitCode.Operation;
            }

            // Each line becomes one row, and every semicolon separates two cells, so
            // "Doe;John;jdoe" yields three cells. A line with no semicolon becomes a one-cell row.
            foreach (var item in fichier.Lignes)
            {
                var line = item.Split(';');
                structure.Add(line.ToList());
            }
            var typeImport = isUpdate ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout;
            var import = new ImportUsersLicence(serialClient, compteSysteme, typeImport, configuration);
            // Rows are validated and transformed before Importer runs, so a bad file stops the
            // command before any import happens.
            var retourVerifLignes = import.VerifierEtTransformerLignes(structure);
            if (!retourVerifLignes.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourVerifLignes);
                return (int)EExitCode.Operation;
            }
            var retourImport = import.Importer();

            // Only a Resultat of Erreur aborts. Any other result goes on to the optional publish
            // step and then reports success.
            if (EnumRetour.Erreur == retourImport.Resultat)
            {
                Prompt.ShowRetourAvecErreur(retourImport.ToRetourAvecErreur());
                return (int)EExitCode.Operation;
            }

            if (context.ParseResult.GetValueForOption(_OptIsPublish))
            {
                // The account is reloaded after the import, so publishing sees the users as the
                // import left them rather than the snapshot taken before it.
                retourGet = serialClient.GetCompteSysteme(compte.Id);
                if (!retourGet.TryGetRetour(out compteSysteme))
                {
                    Prompt.ShowRetourAvecErreur(retourGet);
                    return (int)EExitCode.Operation;
                }

                retourInit = await Helper.PublierUtilisateurs(serialClient, compteSysteme);
                if (!retourInit.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInit);
                    return (int)EExitCode.Operation;
                }
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return (int)EExitCode.Succes;
        }
    }
}
