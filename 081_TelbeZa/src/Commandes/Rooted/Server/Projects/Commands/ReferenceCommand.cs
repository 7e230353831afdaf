/*
 * Defines the "reference" subcommand, which registers a project that already exists at the path
 * given by the required --path option. After checking authentication, with account selection
 * optional, it asks the server console service to add that path. The project is linked to the
 * selected account's Id when there is one, and a confirmation naming the project's folder is
 * printed.
 */
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System.Threading.Tasks;
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyIdentity.Service.Classe;
using TelbeZa.Helpers;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using System.CommandLine.Invocation;
using TelbeZa.BI.Classe;
using MyFile.Data.Helper;

namespace TelbeZa.Commandes.Rooted.Server.Projects.Commands {
    internal static class ReferenceCommand {
        private static readonly Option<string> _OptChemin =
            new(aliases: ["--path"], Traduction.rs_cli_CheminProjetARef) {
                IsRequired = true
            };
        #region SETUP        

        public static void Generer(Command parent) {
            Command command = new(name: "reference",
                                        description: Traduction.rs_ReferencerProjetExistant);

            command.AddOption(_OptChemin);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);

        }
        #endregion

        #region EXECUTION
        private static Task<int> Appliquer(InvocationContext context) {
            // --path is required, so the empty fallback only satisfies the nullable type; the path
            // is passed to the server unchanged.
            string chemin = context.ParseResult.GetValueForOption(_OptChemin) ?? "";


            // Returns the authentication plus an account that may be null; any failure is reported
            // as ConnexionImpossible.
            RetourAvecErreur<(Authentification auth,ComptePresentation serveurCompte)> retourAuthEtCompte = Helper.VerifierAuthentificationServerCompteOptionnel();
            if (!retourAuthEtCompte.TryGetRetour(out (Authentification auth, ComptePresentation serveurCompte) ret)) {
                Prompt.ShowRetourAvecErreur(retourAuthEtCompte);
                return Task.FromResult((int)ECodeRetour.ConnexionImpossible);
            }
            ConfigurationServeur serveurConfiguration = Helper.CreerConfigurationServeur(ret.auth);



            using ServiceConsoleClient svcConsole = new(serveurConfiguration, new MyServer.RPC.ServiceConsole.ServiceConsoleCallbackBouchon());
            svcConsole.Initialiser();
            // With no selected account the null-conditional passes a null Id to AjouterProjet.
            RetourAvecErreur retourInit = svcConsole.AjouterProjet(chemin, ret.serveurCompte?.Id);                          
            if (!retourInit.IsOperationReussie) {
                Prompt.ShowRetourAvecErreur(retourInit);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            // The confirmation shows DirectoryHelper.GetNomDossier(chemin) rather than the full
            // path.
            Prompt.ShowInformation(string.Format(Traduction.rs_cli_Projet0Added, DirectoryHelper.GetNomDossier(chemin)));
            return Task.FromResult((int)ECodeRetour.OK);
        }
        #endregion
    }
}
