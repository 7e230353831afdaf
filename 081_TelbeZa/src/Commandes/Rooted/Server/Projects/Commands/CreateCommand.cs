/*
 * Defines the "create" subcommand, which creates a project on the server for the current account
 * and names an existing user of that account as its administrator. The handler checks
 * authentication and builds the server configuration. It then loads the account's system record
 * through InitialiserGestionCompte, resolves the admin login against that record's users,
 * validates the name and passes everything to CreerProjetHelper.Creer. Each step stops at the
 * first failure, prints the error and returns ConnexionImpossible for authentication or
 * ErreurDeTraitement for everything after.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyTranslation.FW;
using System.Threading.Tasks;
using System.CommandLine;
using MyAdministrator.BI.Classe;
using TelbeZa.Helpers;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.Service.Interface;
using MyData.BI.Helper;
using System.CommandLine.Invocation;
using TelbeZa.BI.Classe;
using MyException.FW.Interface;
using System.Net.Sockets;
using MyAdministrator.BI.Service.Interface;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Classe;
using MyIdentity.BI.Interface;
using System.Linq;

namespace TelbeZa.Commandes.Rooted.Server.Projects.Commands {
    internal static class CreateCommand {
        private static readonly Option<string> _OptNomProjet =
            new(aliases: ["--name"], Traduction.rs_NomDuProjet) {
                IsRequired = true
            };

        /// <summary>
        /// The default factory yields null, which lets Appliquer detect an omitted --login-admin
        /// and fall back to the logged-in project login.
        /// </summary>
        private static readonly Option<string> _OptLoginAdmin =
            new(aliases: ["--login-admin"], () => null, Traduction.rs_cli_LoginAdminProjet) {
                IsRequired = false
            };

        public static void Generer(Command parent) {
            Command command = new(name: "create",
                                        description: Traduction.rs_cli_CreerNouveauProjet);
            command.AddOption(_OptNomProjet);
            command.AddOption(_OptLoginAdmin);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }
        #region EXECUTION

        private static Task<int> Appliquer(InvocationContext context) {


            RetourAvecErreur<Authentification> retourAuth = Helper.VerifierAuthentificationServer();

            if (!retourAuth.TryGetRetour(out Authentification? auth)) {
                Prompt.ShowRetourAvecErreur(retourAuth);
                return Task.FromResult((int)ECodeRetour.ConnexionImpossible);
            }

            ConfigurationServeur serveurConfiguration = Helper.CreerConfigurationServeur(auth);

            // The account name from the authentication result is turned into a full CompteSysteme,
            // whose user list is needed to find the admin.
            RetourAvecErreur<CompteSysteme> retourAccount = InitialiserGestionCompte(serveurConfiguration, auth.Compte);
            if (!retourAccount.TryGetRetour(out CompteSysteme? serveurCompte)) {
                Prompt.ShowRetourAvecErreur(retourAccount);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            // --name is required by the parser; the empty-string fallback only satisfies the
            // nullable type, and the name's content is checked by VerifierNom below.
            string nomProjet = context.ParseResult.GetValueForOption(_OptNomProjet) ?? "";
            string loginAdmin = context.ParseResult.GetValueForOption(_OptLoginAdmin) ?? auth.LoginProjet;
            // Login comparison uses ==, so it is ordinal and case-sensitive, and only the first
            // matching user is taken; for example a login of "Admin" does not match a user stored
            // as "admin".
            var userAdmin = serveurCompte.Utilisateurs.FirstOrDefault(u => u.Login == loginAdmin);

            // An unknown login stops the command before anything is created, with the login and
            // the account name in the message.
            if (userAdmin == null) {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_UtilisateurXExistePasPourCompteY, loginAdmin, auth.Compte)));
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            // The name is validated only after the account and admin lookups, so those errors are
            // reported first when several inputs are wrong.
            RetourAvecErreur retour3 = CreerProjetHelper.VerifierNom(nomProjet);
            

            if (!retour3.IsOperationReussie) {
                Prompt.ShowRetourAvecErreur(retour3);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            // The admin's identity, flags and state are copied field by field into the DTO that
            // Creer expects.
            InfoUserLicenceDTO infoAdmin = new InfoUserLicenceDTO(userAdmin.Id, userAdmin.Nom,userAdmin.Prenom, userAdmin.IsCreationProjet, userAdmin.IsAD, userAdmin.Sid, userAdmin.Login, userAdmin.Email, userAdmin.IsActif, userAdmin.IsLocked);
                            

            IRetourAvecErreur retour5 = CreerProjetHelper.Creer(serveurConfiguration,
                                                                EnumProduit.TelbeZa,
                                                                null,
                                                                nomProjet,
                                                                serveurCompte.Id,
                                                                infoAdmin);
            if (!retour5.IsOperationReussie) {
                Prompt.ShowRetourAvecErreur(retour5);
                return Task.FromResult((int)ECodeRetour.ErreurDeTraitement);
            }

            Prompt.ShowInformation(string.Format(Traduction.rs_cli_Projet0Cree, nomProjet));
            return Task.FromResult((int)ECodeRetour.OK);
        }

        /// <summary>
        /// Opens an authentication client to resolve the account name to its Id, then a
        /// serialisation client to load the CompteSysteme for that Id; the order matters because
        /// GetCompteSysteme needs the Id from the first client. Both clients are using
        /// declarations, so they are disposed when the method returns, on every path.
        /// </summary>
        private static RetourAvecErreur<CompteSysteme> InitialiserGestionCompte(ConfigurationServeur serveurConfiguration, string account) {

            #region Compte
            #region Chargement
            using ServiceAuthentificationClient dboAuthentification = new ServiceAuthentificationClient(serveurConfiguration, new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);
            var retourAuth = dboAuthentification.Initialiser();
            // Only an explicit KO result aborts; the result is converted to the typed error return
            // so the caller handles a single shape.
            if (retourAuth.Resultat == EnumRetour.KO) {
                return retourAuth.ToRetourAvecErreur().ToRetour<CompteSysteme>();
            }

            RetourAvecErreur<InfoCompte> retour3 = dboAuthentification.GetInfoCompteByName(account);
            if (!retour3.TryGetRetour(out InfoCompte? infoCompteAdmin)) {
                return retour3.ToRetour<CompteSysteme>();
            }
            using ServiceSerialisationClient dboSerialisation = new ServiceSerialisationClient(
                                                               serveurConfiguration.Serveur,
                                                               serveurConfiguration.Port,
                                                               serveurConfiguration.IsSSL,
                                                               new ServiceSerialisationCallBackBouchon());
            RetourAvecErreur retour4 = dboSerialisation.Initialiser(EnumProduit.TelbeZa, true);
            if (!retour4.IsOperationReussie) {
                return retour4.ToRetour<CompteSysteme>();
            }
            return dboSerialisation.GetCompteSysteme(infoCompteAdmin.Id);
            #endregion
            #endregion
        }



        #endregion
    }
}
