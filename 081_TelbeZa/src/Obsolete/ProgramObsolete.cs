/*
 * Runs the command-line mode: it registers the services and factories the commands depend on,
 * parses the arguments into a command object, fills in missing connection settings, then
 * dispatches to one handler per command type and turns the result into a process exit code. Each
 * handler builds a server configuration or passes the parsed credentials and project names to
 * CommandLineTelbeZaHelper, prints any error message, and returns 0 on success, 1 on a rejected
 * login, or 100 for other failures. License-level commands encrypt the password and ask for it
 * again on the console once if the server rejects it. The ManagerProjetAdministrator built during
 * startup holds the known account and project servers, and the project-level commands and the
 * default-server lookup read from it.
 */
#nullable disable

using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Persistance.Fabrique;
using TelbeZa.Obsolete.Commande;
using TelbeZa.Obsolete.Helper;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace TelbeZa.Obsolete;

internal static class ProgramObsolete
    {
        /// <summary>
        /// Public entry point. Any exception that escapes the command pipeline is caught here, so a
        /// failure during initialisation, parsing or a handler still ends with an exit code instead
        /// of an unhandled crash.
        /// </summary>
        public static async Task<int> Launch(string[] args)
        {
            try
            {
                return await Lancer(args);
            }
            catch (Exception ex)
            {
                // The full exception goes to the journal, while the console only gets the short
                // message; 100 matches the code the handlers use for a general failure.
                Journal.EcrireException(ex);
                Console.WriteLine(ex.Message);
                return 100;
            }
        }

        /// <summary>
        /// Does all the work behind Launch: setup first, then parsing, then default connection
        /// values, then dispatch, then the success line. Its return value becomes the exit code: 0
        /// success, 1 login rejected, 100 other errors.
        /// </summary>
        private static async Task<int> Lancer(string[] args)
        {
            // Marks the process as running from the command line before any other component is
            // initialised.
            MyApplication.IsLigneDeCommande = true;

            // The async helper gets an empty callback, and file-helper messages go straight to the
            // console, because there is no user interface to report to in this mode.
            AsyncHelper.Initialiser(() => { });
            FileHelper.Initialiser((message) => ConsoleHelper.WriteLine(message));

            // The identity-provider service injector is initialised with null.
            InjecteurDependanceMyIdentityProviderService.Initialiser(null);

            // Registers the gRPC kernel clients, the persistence callback, the client persistence,
            // the project factory and the project-source factories for the TelbeZa product. All of
            // this happens before the manager on the next lines is created and before any command
            // runs.
            MyKernel.RPC.Client.InjecteurDependanceMyKernelServiceGRPC.Initialiser();
            FabriqueServicePersistanceMySystemCallBack.Initialiser(() => new TelbeZa.Obsolete.Service.ServicePersistanceCallBackBouchonCore());
            MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.Add(EnumProduit.TelbeZa, MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture);
            Fabrique<EnumProduit, MyKernel.BI.BI.Classe.Projet>.Add(EnumProduit.TelbeZa, (produit) => new MyData.BI.Classe.ProjetData(produit));
            // The first factory builds a project source with an empty name and the second takes a
            // name, both tied to EnumProduit.TelbeZa.
            FabriqueSourceProjet.Initialiser((c) => { return new SourceProjetClient(EnumProduit.TelbeZa, c, ""); }, (c, n) => { return new SourceProjetClient(EnumProduit.TelbeZa, c, n); });

            // This one manager instance is shared by the default-server lookup and by every
            // project-level handler; handlers that add servers or projects change it in memory.
            ManagerProjetAdministrator _managerProjetAdministrator = new ManagerProjetAdministrator(true, EnumProduit.TelbeZa);

            MyAdministrator.RPC.Client.InjecteurDependanceServiceSerialisationGRPC.Initialiser();

            // With no arguments at all, the program behaves as if "--help" had been typed, so it
            // prints the usage text instead of failing to parse.
            if (args.Length == 0)
                args = new string[] { "--help" };
            CommandeGeneriqueBase optionsCmd = CommandLineTelbeZaHelper.Parse(args);
            int codeRetour = 0;

            // A null result means the arguments could not be parsed into a command; it exits with
            // 100 without printing the success line.
            if (optionsCmd == null)
                return 100;

            // Help, info and version need no server, so they skip the default-value step. Only
            // commands that derive from CommandeAvecGestionDuCompteBase get defaults.
            if (optionsCmd.Type.IsIn(EnumTypeCommande.HelpCommandeLine, EnumTypeCommande.InfoCommandeLine, EnumTypeCommande.VersionCommandeLine) == false)
            {
                if (optionsCmd is CommandeAvecGestionDuCompteBase)
                {
                    CommandeAvecGestionDuCompteBase cmd = optionsCmd as CommandeAvecGestionDuCompteBase;

                    // These command types look up the default server among the account servers
                    // rather than the project servers (see GetServeurParDefaut). The list covers
                    // the license commands and also account creation, project creation,
                    // data-warehouse configuration and service launch.
                    bool isCommandeLicenceUsed = optionsCmd.Type.IsIn(EnumTypeCommande.AddLicenseUser, EnumTypeCommande.ExportLicenseGroups, EnumTypeCommande.ExportLicenseUsers, EnumTypeCommande.ImportLicenseGroups, EnumTypeCommande.ImportLicenseUsers, EnumTypeCommande.ModifyLicenseUser, EnumTypeCommande.RemoveLicenseUser, EnumTypeCommande.CreateAccount, EnumTypeCommande.CreateProject, EnumTypeCommande.ConfigureDatawarehouse, EnumTypeCommande.LaunchService);
                    // The command object is changed in place, and the handlers below read Host,
                    // Port, Password and RememberMe from it afterwards.
                    codeRetour = GestionDesArgumentsOptionnels(cmd, _managerProjetAdministrator, isCommandeLicenceUsed);
                    if (codeRetour != 0)
                        return codeRetour;
                }
            }

            // Each case casts optionsCmd to the command class for its type; the cast relies on the
            // parser having produced the matching class for that type. A type with no case leaves
            // codeRetour at 0.
            switch (optionsCmd.Type)
            {
                case EnumTypeCommande.HelpCommandeLine:
                    codeRetour = Aide();
                    break;
                case EnumTypeCommande.InfoCommandeLine:
                    codeRetour = Info();
                    break;
                case EnumTypeCommande.VersionCommandeLine:
                    codeRetour = Version();
                    break;


                case EnumTypeCommande.AddprojectserverCommandeLine:
                    codeRetour = AddProjectServer((AjouterServeurDeProjet)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ExportLicenseGroups:
                    codeRetour = ExporterLicenseGroups((ExporterLicenceGroupe)optionsCmd);
                    break;

                case EnumTypeCommande.ExportLicenseUsers:
                    codeRetour = ExporterLicenseUsers((ExporterLicenceUtilisateur)optionsCmd);
                    break;

                case EnumTypeCommande.ExportProjectUsers:
                    codeRetour = await ExporterProjectUsers((ExporterProjetUtilisateurs)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ExportProjectGroupsUsers:
                    codeRetour = await ExporterProjectGroupsUsers((ExporterProjetGroupesUtilisateurs)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ImportLicenseUsers:
                    codeRetour = ImportLicenseUsers((ImporterLicenceUtilisateurs)optionsCmd);
                    break;

                case EnumTypeCommande.ImportLicenseGroups:
                    codeRetour = ImportLicenseGroups((ImporterLicenceGroupes)optionsCmd);
                    break;

                case EnumTypeCommande.ImportProjectUsers:
                    codeRetour = ImportProjectUsers((ImporterProjetUtilisateurs)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ImportProjetLicenceUtilisateurs:
                    codeRetour = ImporterProjetLicenceUtilisateurs((ImportProjetLicenceUtilisateurs)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ImportProjectGroupsUsers:
                    codeRetour = ImportProjectGroupsUsers((ImporterProjetGroupeUtilisateur)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ImportProjectAttributesUsers:
                    codeRetour = ImportProjectAttributesUsers((ImporterProjetAttributUtilisateur)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ImportProjectAttributesGroups:
                    codeRetour = ImportProjectAttributesGroupes((ImporterProjetAttributGroupes)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ExportProjectAttributesUsers:
                    codeRetour = await ExportProjectAttributesUsers((ExporterProjetAttributsUtilisateurs)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ExportProjectAttributesGroups:
                    codeRetour = await ExportProjectAttributesGroupes((ExporterProjetAttributsGroupes)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.AddProjectUser:
                    codeRetour = AddProjectUser((AjouterUtilisateurProjet)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.AddLicenseUser:
                    codeRetour = AddLicenseUser((AjouterUtilisateurLicence)optionsCmd);
                    break;

                case EnumTypeCommande.ModifyLicenseUser:
                    codeRetour = ModifyLicenseUser((ModifierUtilisateurLicence)optionsCmd);
                    break;

                case EnumTypeCommande.RemoveLicenseUser:
                    codeRetour = await RemoveLicenseUser((SupprimerUtilisateurLicence)optionsCmd);
                    break;

                case EnumTypeCommande.RefreshConnectionsTokens:
                    codeRetour = await RefreshConnectionsTokens((RafraichirTokensConnexions)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.VerifyObsolescence:
                    codeRetour = VerifyObsolescence((VerifierObsolescence)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.CreateAccount:
                    codeRetour = await CreateAccount((CreerCompte)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.CreateProject:
                    codeRetour = CreateProject((CreerProjet)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.ConfigureDatawarehouse:
                    codeRetour = await ConfigureDatawarehouse((ConfigurerDatawarehouse)optionsCmd, _managerProjetAdministrator);
                    break;

                case EnumTypeCommande.LaunchService:
                    codeRetour = LaunchService();
                    break;

                case EnumTypeCommande.ConfigureWebServers:
                    codeRetour = ConfigureWebServers((ConfigurerServeursWeb)optionsCmd);
                    break;
            }

            // The generic success line is printed only after a real command returns 0, so help,
            // info and version output stays free of it. It also prints when the type had no case
            // in the switch, because codeRetour stays 0.
            if (codeRetour == 0 && optionsCmd.Type != EnumTypeCommande.HelpCommandeLine && optionsCmd.Type != EnumTypeCommande.InfoCommandeLine && optionsCmd.Type != EnumTypeCommande.VersionCommandeLine)
                Console.WriteLine(Traduction.rs_ligneCommandeSucces);

            return codeRetour;
        }

        /// <summary>
        /// Fills the connection fields the user left out. Values given on the command line win;
        /// next come the settings of the chosen server; last come fixed fallbacks. Every path ends
        /// with 0.
        /// </summary>
        private static int GestionDesArgumentsOptionnels(CommandeAvecGestionDuCompteBase optionsCmd, ManagerProjetAdministrator manager, bool isCommandeLicenceUsed)
        {
            // The fallback configuration, used only when no project server can be tied to the
            // command below.
            ConfigurationServeur serveurParDefaut = GetServeurParDefaut(manager, optionsCmd.Account, isCommandeLicenceUsed);

            ServeurProjet serveurProjet = null;
            // An explicit account name selects the first project server whose account has exactly
            // that name (ordinal, case-sensitive equality).
            if (StringHelper.IsStringNullOrEmpty(optionsCmd.Account) == false)
                serveurProjet = manager.ServeursProjets.FirstOrDefault(s => s.Compte.Nom == optionsCmd.Account);
            // If the name matched nothing, or no name was given, and exactly one project server is
            // known, that server is used regardless of its account.
            if (serveurProjet == null && manager.ServeursProjets.Count == 1)
                serveurProjet = manager.ServeursProjets.First();

            var platformConfiguration = serveurProjet == null ? serveurParDefaut : serveurProjet.ConfigurationServeur;
            if (platformConfiguration != null)
            {
                // Port 0 and an empty host mean "not given". For example, with --host omitted and
                // a project server configured for host srv1 on port 9100, the command ends up with
                // srv1 and 9100.
                if (optionsCmd.Port == 0)
                    optionsCmd.Port = platformConfiguration.Port;
                if (string.IsNullOrEmpty(optionsCmd.Host))
                    optionsCmd.Host = platformConfiguration.Serveur;
            }

            // Applied after the server settings, so they matter only when no configuration was
            // found or it lacked these values: port 9089, empty password, remember-me "false",
            // host "localhost".
            if (optionsCmd.Port == 0)
                optionsCmd.Port = 9089;
            if (optionsCmd.Password == null)
                optionsCmd.Password = "";
            if (string.IsNullOrEmpty(optionsCmd.RememberMe))
                optionsCmd.RememberMe = "false";
            if (string.IsNullOrEmpty(optionsCmd.Host))
                optionsCmd.Host = "localhost";

            return 0;
        }

        /// <summary>
        /// Imports license groups from a file into the given account over a connection to the
        /// account server. When IsUpdateCurrentGroups is true, existing groups are updated as well
        /// as new ones added (AjoutEtMAJ); otherwise only new ones are added (Ajout).
        /// </summary>
        private static int ImportLicenseGroups(ImporterLicenceGroupes optionsCmd)
        {
            // SSL together with non-interactive mode is refused before any connection is
            // attempted, and the command exits with 100.
            if (optionsCmd != null && optionsCmd.IsNonInteractive && optionsCmd.IsSSL)
            {
                Console.WriteLine(Traduction.rs_ConfigurationWebServiceInvalide);
                return 100;
            }

            // The password is stored encrypted with MyDES and a null second argument, which is the
            // same form ConsoleGetMotDePasse returns, so a password typed at the prompt can
            // replace it directly.
            ConfigurationServeur config = new ConfigurationServeur()
            {
                Serveur = optionsCmd.Host,
                IsSSL = optionsCmd.IsSSL,
                Port = optionsCmd.Port,
                PasswordCrypted = MyDES.Crypter(optionsCmd.Password, null),
                IsResterConnected = !string.IsNullOrEmpty(optionsCmd.RememberMe) && optionsCmd.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase)
            };

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportLicenseGroup(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsUpdateCurrentGroups == true ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout);

            // Only an authentication error gets a second try. The user types the password once and
            // the import runs again with the same file and mode; any other error skips straight to
            // the message and 100.
            if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
            {
                config.PasswordCrypted = ConsoleGetMotDePasse();

                retour = CommandLineTelbeZaHelper.ImportLicenseGroup(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsUpdateCurrentGroups == true ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout);
                if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(Traduction.rs_LoginMdpIncorrect);
                    // A second rejected login gives exit code 1, which sets a bad password apart
                    // from other failures (100).
                    return 1;
                }
            }

            if (retour.IsOperationReussie == true)
                return 0;

            Console.WriteLine(retour.MessageErreur);
            return 100;
        }

        /// <summary>
        /// Shared first step for the account-server commands: refuses SSL in non-interactive mode
        /// with code 100 and a null configuration; otherwise returns code 0 with a configuration
        /// built from the command's host, port, SSL flag and encrypted password. Callers must check
        /// the code before using the configuration.
        /// </summary>
        private static (int code, ConfigurationServeur config) InitialiserConfiguration(CommandeAvecGestionDuCompteBase cmd)
        {
            if (cmd != null && cmd.IsNonInteractive && cmd.IsSSL)
            {
                Console.WriteLine(Traduction.rs_ConfigurationWebServiceInvalide);
                return (100, null)!;
            }

            // Remember-me is true only when RememberMe equals "true" ignoring case. "TRUE" enables
            // it, while "yes", "1" or an empty value leave it false.
            ConfigurationServeur config = new ConfigurationServeur()
            {
                Serveur = cmd.Host,
                IsSSL = cmd.IsSSL,
                Port = cmd.Port,
                PasswordCrypted = MyDES.Crypter(cmd.Password, null),
                IsResterConnected = !string.IsNullOrEmpty(cmd.RememberMe) && cmd.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase)
            };

            return (0, config);
        }

        /// <summary>
        /// Same flow as ImportLicenseGroups, including the one password retry, but the
        /// configuration comes from InitialiserConfiguration. The IsPublier flag is passed through
        /// to the import unchanged.
        /// </summary>
        private static int ImportLicenseUsers(ImporterLicenceUtilisateurs optionsCmd)
        {
            var x = InitialiserConfiguration(optionsCmd);
            if (x.code != 0)
                return x.code;
            var config = x.config!;

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportLicenseUser(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsUpdateCurrentUsers == true ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout, optionsCmd.IsPublier);

            if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
            {
                config.PasswordCrypted = ConsoleGetMotDePasse();

                retour = CommandLineTelbeZaHelper.ImportLicenseUser(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsUpdateCurrentUsers == true ? EnumTypeImport.AjoutEtMAJ : EnumTypeImport.Ajout, optionsCmd.IsPublier);
                if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(Traduction.rs_LoginMdpIncorrect);
                    return 1;
                }
            }

            if (retour.IsOperationReussie == true)
                return 0;

            Console.WriteLine(retour.MessageErreur);
            return 100;
        }

        /// <summary>
        /// This handler and the other project-level import and export handlers below all work the
        /// same way. They pass the login, the already encrypted password, the file path, and the
        /// server, account and project names to the helper along with the shared manager, with no
        /// password prompt. Any failure prints the helper's message and returns 100.
        /// </summary>
        private static int ImportProjectAttributesUsers(ImporterProjetAttributUtilisateur optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportProjectAttributesUsers(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static int ImportProjectAttributesGroupes(ImporterProjetAttributGroupes optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportProjectAttributesGroups(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static int ImportProjectGroupsUsers(ImporterProjetGroupeUtilisateur optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportProjectGroupsUsers(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static int ImportProjectUsers(ImporterProjetUtilisateurs optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportProjectUsers(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static int AddProjectUser(AjouterUtilisateurProjet optionsCmd, ManagerProjetClient manager)
        {
            // Adds one user to a project. The user's login, names, e-mail, directory flag and
            // active flag are passed through unchanged, together with the connection identity used
            // to reach the project.
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.AjouterProjectUser(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, optionsCmd.UserLogin, optionsCmd.LastName, optionsCmd.FirstName, optionsCmd.Email, optionsCmd.IsAD, optionsCmd.IsActive, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// The export handlers await the helper. Their result is a RetourAvecErreur without an
        /// error type, so they can only check success or failure.
        /// </summary>
        private static async Task<int> ExporterProjectGroupsUsers(ExporterProjetGroupesUtilisateurs optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur retour = await CommandLineTelbeZaHelper.ExportProjectGroupsUsers(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static async Task<int> ExporterProjectUsers(ExporterProjetUtilisateurs optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur retour = await CommandLineTelbeZaHelper.ExportProjectUsers(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static async Task<int> ExportProjectAttributesUsers(ExporterProjetAttributsUtilisateurs optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur retour = await CommandLineTelbeZaHelper.ExportProjectAttributesUsersAsync(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        private static async Task<int> ExportProjectAttributesGroupes(ExporterProjetAttributsGroupes optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur retour = await CommandLineTelbeZaHelper.ExportProjectAttributesGroupsAsync(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.CheminFichier, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            return 0;
        }

        /// <summary>
        /// Creates a license user on the account server. Every license and rental flag is passed
        /// through unchanged; unlike the import and export license commands, a rejected password is
        /// not prompted for again and gives 100.
        /// </summary>
        private static int AddLicenseUser(AjouterUtilisateurLicence optionsCmd)
        {
            var x = InitialiserConfiguration(optionsCmd);
            if (x.code != 0)
                return x.code;
            var config = x.config!;

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.AjouterLicenseUser(config, optionsCmd.Account, optionsCmd.UserLogin, optionsCmd.UserPassword, optionsCmd.LastName, optionsCmd.FirstName, optionsCmd.Email, optionsCmd.IsAD, optionsCmd.IsActive, optionsCmd.IsManager, optionsCmd.IsViewer, optionsCmd.IsCenter, optionsCmd.IsManagerRent, optionsCmd.IsViewerRent, optionsCmd.IsCenterRent, optionsCmd.IsProjectCreator);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            return 0;
        }

        /// <summary>
        /// Same argument list as AddLicenseUser; the helper applies it to an existing user
        /// identified by UserLogin.
        /// </summary>
        private static int ModifyLicenseUser(ModifierUtilisateurLicence optionsCmd)
        {
            var x = InitialiserConfiguration(optionsCmd);
            if (x.code != 0)
                return x.code;
            var config = x.config!;

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ModifierLicenseUser(config, optionsCmd.Account, optionsCmd.UserLogin, optionsCmd.UserPassword, optionsCmd.LastName, optionsCmd.FirstName, optionsCmd.Email, optionsCmd.IsAD, optionsCmd.IsActive, optionsCmd.IsManager, optionsCmd.IsViewer, optionsCmd.IsCenter, optionsCmd.IsManagerRent, optionsCmd.IsViewerRent, optionsCmd.IsCenterRent, optionsCmd.IsProjectCreator);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            return 0;
        }

        /// <summary>
        /// Removal is awaited, and only the account and user login identify which license user is
        /// deleted.
        /// </summary>
        private static async Task<int> RemoveLicenseUser(SupprimerUtilisateurLicence optionsCmd)
        {
            var x = InitialiserConfiguration(optionsCmd);
            if (x.code != 0)
                return x.code;
            var config = x.config!;

            RetourAvecErreur<EnumTypeErreur> retour = await CommandLineTelbeZaHelper.SupprimerLicenseUser(config, optionsCmd.Account, optionsCmd.UserLogin);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            return 0;
        }

        /// <summary>
        /// Exports license users to a file, with the same SSL check, configuration and one password
        /// retry as the license imports. IsExportPassword is passed through and decides, inside the
        /// helper, whether passwords go into the export.
        /// </summary>
        private static int ExporterLicenseUsers(ExporterLicenceUtilisateur optionsCmd)
        {
            if (optionsCmd != null && optionsCmd.IsNonInteractive && optionsCmd.IsSSL)
            {
                Console.WriteLine(Traduction.rs_ConfigurationWebServiceInvalide);
                return 100;
            }

            ConfigurationServeur config = new ConfigurationServeur()
            {
                Serveur = optionsCmd.Host,
                IsSSL = optionsCmd.IsSSL,
                Port = optionsCmd.Port,
                PasswordCrypted = MyDES.Crypter(optionsCmd.Password, null),
                IsResterConnected = !string.IsNullOrEmpty(optionsCmd.RememberMe) && optionsCmd.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase)
            };

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ExportLicenseUser(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsExportPassword);

            if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
            {
                config.PasswordCrypted = ConsoleGetMotDePasse();

                retour = CommandLineTelbeZaHelper.ExportLicenseUser(config, optionsCmd.Account, optionsCmd.File, optionsCmd.IsExportPassword);
                if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(Traduction.rs_LoginMdpIncorrect);
                    return 1;
                }
            }

            if (retour.IsOperationReussie == true)
                return 0;

            Console.WriteLine(retour.MessageErreur);
            return 100;
        }

        /// <summary>
        /// Exports license groups with the same pattern as ExporterLicenseUsers.
        /// </summary>
        private static int ExporterLicenseGroups(ExporterLicenceGroupe optionsCmd)
        {
            if (optionsCmd != null && optionsCmd.IsNonInteractive && optionsCmd.IsSSL)
            {
                Console.WriteLine(Traduction.rs_ConfigurationWebServiceInvalide);
                // Here the SSL/non-interactive refusal returns 1, which is also the code for a
                // rejected login, whereas the other license handlers return 100 for this check.
                return 1;
            }

            ConfigurationServeur config = new ConfigurationServeur()
            {
                Serveur = optionsCmd.Host,
                IsSSL = optionsCmd.IsSSL,
                Port = optionsCmd.Port,
                PasswordCrypted = MyDES.Crypter(optionsCmd.Password, null),
                IsResterConnected = !string.IsNullOrEmpty(optionsCmd.RememberMe) && optionsCmd.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase)
            };

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ExportLicenseGroup(config, optionsCmd.Account, optionsCmd.File);

            if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
            {
                config.PasswordCrypted = ConsoleGetMotDePasse();

                retour = CommandLineTelbeZaHelper.ExportLicenseGroup(config, optionsCmd.Account, optionsCmd.File);
                if (retour.IsOperationReussie == false && retour.Retour == EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(Traduction.rs_LoginMdpIncorrect);
                    return 1;
                }
            }

            if (retour.IsOperationReussie == true)
                return 0;

            Console.WriteLine(retour.MessageErreur);
            return 100;
        }

        /// <summary>
        /// Picks a fallback server configuration. With no account servers known it returns null.
        /// License-type commands take the first account server as long as at most one account
        /// server lists the requested account name; other commands take the first project server as
        /// long as at most one project server has that account name.
        /// </summary>
        private static ConfigurationServeur GetServeurParDefaut(ManagerProjetAdministrator manager, string compte, bool isCommandeLicenceUsed)
        {
            if (manager.ServeurComptes.Any() == false)
                return null;

            //Si une commande de licence/groupe est appelée,
            //la configuration du compte ne sert a rien pour cette commande,
            //d'ou la raison de prendre le premier compte s'il n'y a qu'un seul serveur

            //Si une commande de licence/groupe est appelée,
            //le serveur de compte existe bien,
            //la configuration de compte n'est pas gérée par cette commande,
            //d'ou le serveur de compte porte pas trop d'importance,
            //il suffit de retourner la configuration du premier serveur de compte
            if (isCommandeLicenceUsed == true)
            {
                // Example: with account servers A (accounts "x", "y") and B (account "z"), asking
                // for "z" counts 1, so A's configuration is returned, because for these commands
                // the account server's identity matters less than reaching one. If both A and B
                // listed "z", the count is 2 and the result is null.
                if (manager.ServeurComptes.Count(sc => sc.ComptePresentation.Count(c => c.NomCompte == compte) > 0) <= 1)
                    return manager.ServeurComptes.First().ConfigurationServeur;
                return null;
            }

            //Si c'est une commande qui n'est pas licenec ou groupe,
            //on vérifie s'il n'y a pas plus d'une configuration ayant le même nom de compte,
            //s'il n'y a qu'un seul, on prend la configuration de ce serveur projet
            if (manager.ServeursProjets.Count(sp => sp.Compte.Nom == compte) <= 1)
                return manager.ServeursProjets.FirstOrDefault()?.ConfigurationServeur;
            // Reached when two or more project servers share the requested account name. The
            // result is then ambiguous, so no default is chosen. Below that count, the first
            // project server in the list is used even if its account has a different name, and it
            // is null when the list is empty.
            return null;
        }

        /// <summary>
        /// Reads a password from the console without echoing it and returns it already encrypted,
        /// in the same form InitialiserConfiguration produces.
        /// </summary>
        private static string ConsoleGetMotDePasse()
        {
            string s = string.Empty;

            Console.Write(Traduction.rs_MdpAdminSysteme);
            ConsoleKeyInfo consoleKeyInfo;

            do
            {
                // ReadKey(true) keeps the typed key off the screen; an asterisk is written in its
                // place below.
                consoleKeyInfo = Console.ReadKey(true);

                // Backspace on an empty buffer does nothing. Otherwise it drops the last character
                // and moves the cursor back one position.
                if (consoleKeyInfo.Key == ConsoleKey.Backspace)
                {
                    if (s.Length > 0)
                    {
                        s = s.Remove(s.Length - 1);
                        Console.Write('\b');
                    }
                }
                else if (consoleKeyInfo.Key != ConsoleKey.Enter)
                {
                    // Every key other than Backspace and Enter adds its KeyChar to the password.
                    s += consoleKeyInfo.KeyChar;
                    Console.Write('*');
                }
            }
            while (consoleKeyInfo.Key != ConsoleKey.Enter);

            // Ends the prompt line once Enter is pressed, so later output starts on a new line.
            Console.WriteLine(' ');

            return MyDES.Crypter(s, null);
        }

        /// <summary>
        /// Registers a project server in the manager from the command's host, port and SSL flag.
        /// Login, encrypted password and remember-me are set only when a login is given.
        /// </summary>
        private static int AddProjectServer(AjouterServeurDeProjet optionsCmd, ManagerProjetClient manager)
        {
            ConfigurationServeur serveurConfig = new ConfigurationServeur()
            {
                Serveur = optionsCmd.Host,
                IsSSL = optionsCmd.IsSSL,
                Port = optionsCmd.Port
            };

            if (string.IsNullOrEmpty(optionsCmd.Login) == false)
            {
                serveurConfig.Login = optionsCmd.Login;
                // Unlike the account-server commands, the password is encrypted with the login as
                // the second argument. An empty password leaves PasswordCrypted unset.
                if (optionsCmd.Password != "")
                    serveurConfig.PasswordCrypted = MyDES.Crypter(optionsCmd.Password, optionsCmd.Login);

                if (optionsCmd.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase))
                    serveurConfig.IsResterConnected = true;
            }

            // The helper is asked to connect only when both a login and a password are present.
            // For example, login "admin" with no password records the server without a connection
            // attempt.
            bool doConnecter = string.IsNullOrEmpty(optionsCmd.Login) == false && string.IsNullOrEmpty(optionsCmd.Password) == false;

            RetourAvecErreur retour = CommandLineTelbeZaHelper.AjouterServeurDeProjet(manager, serveurConfig, doConnecter, optionsCmd.Account);

            if (retour.IsOperationReussie == true)
                return 0;

            Console.WriteLine(retour.MessageErreur);
            return 100;
        }

        /// <summary>
        /// Passes the project identity and the manager to the helper; unlike the other project
        /// imports, it takes no file path.
        /// </summary>
        private static int ImporterProjetLicenceUtilisateurs(ImportProjetLicenceUtilisateurs optionsCmd, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ImportProjetLicenceUtilisateurs(optionsCmd.Login, optionsCmd.MotDePasseCrypted, optionsCmd.NomServeur, optionsCmd.NomCompte, optionsCmd.NomProjet, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Refreshes the connection tokens and prints the message of every returned result,
        /// including successful ones. The exit code is 100 if any result failed and 0 otherwise, so
        /// an empty list counts as success.
        /// </summary>
        private static async Task<int> RefreshConnectionsTokens(RafraichirTokensConnexions options, ManagerProjetAdministrator manager)
        {
            List<RetourAvecErreur> retours = await CommandLineTelbeZaHelper.RefreshConnectionsTokens(options.Login, options.MotDePasseCrypted, options.NomServeur, options.NomCompte, options.NomProjet, manager);
            foreach (var retour in retours)
                Console.WriteLine(retour.MessageErreur);

            return retours.Any(r => r.IsOperationReussie == false) ? 100 : 0;
        }

        /// <summary>
        /// Checks obsolescence for the given project; a failure prints the helper message and
        /// returns 100.
        /// </summary>
        private static int VerifyObsolescence(VerifierObsolescence options, ManagerProjetAdministrator manager)
        {
            RetourAvecErreur retour = CommandLineTelbeZaHelper.VerifyObsolescence(options.Login, options.MotDePasseCrypted, options.NomServeur, options.NomCompte, options.NomProjet, manager);
            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Creates an account on the account server from the license key and the chosen
        /// identity-provider configuration.
        /// </summary>
        private static async Task<int> CreateAccount(CreerCompte options, ManagerProjetAdministrator manager)
        {
            var retourConfig = InitialiserConfiguration(options);
            int codeRetour = retourConfig.code;
            ConfigurationServeur configServeur = retourConfig.config;
            if (codeRetour != 0)
                return codeRetour;

            // When no identity provider is configured, directory options make no sense. Turning on
            // auto-sync, or giving a directory host or a tenant id, is refused with 100 before
            // anything is sent to the server.
            if (options.ConfigurationIdentityProvider is ConfigurationIdentityProviderAucun)
            {
                if (options.IsAdAutoSynchro || string.IsNullOrWhiteSpace(options.AdHost) == false || string.IsNullOrWhiteSpace(options.TenantId) == false)
                {
                    Console.WriteLine(Traduction.rs_ConnexionAdNonActivee);
                    return 100;
                }
            }

            RetourAvecErreur<EnumTypeErreur> retour = await CommandLineTelbeZaHelper.CreerCompte(configServeur, manager, options.LicenseKey, options.ConfigurationIdentityProvider, options.IsAdAutoSynchro);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Creates a project, then records it locally. It resolves or registers the project server,
        /// builds the account-server configuration, asks the helper to create the project, adds a
        /// project source to the server, and saves the manager's project-server list.
        /// </summary>
        private static int CreateProject(CreerProjet options, ManagerProjetAdministrator manager)
        {
            if (StringHelper.IsStringNullOrEmpty(options.LoginAdmin))
            {
                Console.WriteLine(Traduction.rs_LoginPeutPasEtreVide);
                return 100;
            }

            // The name is trimmed before use, so a name made only of spaces is refused. A null
            // NomProjet throws here and ends in Launch's handler with code 100.
            string nomProjet = options.NomProjet.Trim();
            if (StringHelper.IsStringNullOrEmpty(nomProjet))
            {
                Console.WriteLine(Traduction.rs_NomProjetObligatoire);
                return 100;
            }
            ServeurProjet serveurProjet = null;
            // Unlike GestionDesArgumentsOptionnels, the match also checks the host (ignoring case)
            // when one was given, so the same account name on two hosts can be told apart.
            if (StringHelper.IsStringNullOrEmpty(options.Account) == false)
                serveurProjet = manager.ServeursProjets.FirstOrDefault(s => (string.IsNullOrWhiteSpace(options.Host) || s.ConfigurationServeur.Serveur.Equals(options.Host, StringComparison.OrdinalIgnoreCase)) && s.Compte.Nom == options.Account);
            // With no match, a lone known project server is taken, as in
            // GestionDesArgumentsOptionnels.
            if (serveurProjet == null && manager.ServeursProjets.Count == 1)
                serveurProjet = manager.ServeursProjets.First();

            // No suitable server is known, so one is registered from the command's host, port and
            // SSL flag. The admin login and password are used as its credentials, with the login
            // as the encryption key, and the helper is asked to connect.
            if (serveurProjet == null)
            {
                ConfigurationServeur configServeurProjet = new ConfigurationServeur()
                {
                    Serveur = options.Host,
                    IsSSL = options.IsSSL,
                    Port = options.Port
                };
                configServeurProjet.Login = options.LoginAdmin;
                configServeurProjet.PasswordCrypted = MyDES.Crypter(options.PasswordAdmin, options.LoginAdmin);
                if (options.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase))
                    configServeurProjet.IsResterConnected = true;
                RetourAvecErreur retourAjout = CommandLineTelbeZaHelper.AjouterServeurDeProjet(manager, configServeurProjet, true, options.Account);
                if (retourAjout.IsOperationReussie == false)
                {
                    Console.WriteLine(retourAjout.MessageErreur);
                    return 100;
                }

                // After registration, the new server is looked up again by host and login so that
                // the object held by the manager receives the new source. If it cannot be found, a
                // detached ServeurProjet is built from the same configuration.
                serveurProjet = manager.ServeursProjets.FirstOrDefault(s => s.ConfigurationServeur.Serveur == configServeurProjet.Serveur && s.ConfigurationServeur.Login == configServeurProjet.Login);
                if (serveurProjet == null)
                    serveurProjet = new MyKernel.BI.BI.Classe.ServeurProjet(configServeurProjet);
            }

            // This configuration targets the account server with the password encrypted without a
            // login key. It is a separate object from the project-server configuration above.
            var retourConfig = InitialiserConfiguration(options);
            int codeRetour = retourConfig.code;
            ConfigurationServeur configServeur = retourConfig.config;
            if (codeRetour != 0)
                return codeRetour;

            RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.CreerProjet(configServeur, serveurProjet, options.Account, options.LoginAdmin, nomProjet);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            // The source's persistence file name gets a new GUID, so repeated runs with the same
            // project name do not collide, e.g. "Sales" becomes "Sales_" followed by 36 GUID
            // characters. All module flags are set on the new source.
            serveurProjet.Sources.Add(new SourceProjetClient(EnumProduit.TelbeZa, serveurProjet, nomProjet) { NomFichierPersistance = nomProjet + "_" + Guid.NewGuid().ToString(), IsMessenger = true, IsAdministrator = true, IsBuilder = true, IsData = true, IsCyritia = true, IsPage = true });

            // Remember-me is applied to the account-server configuration just before saving; a
            // false value in the command turns it off.
            configServeur.IsResterConnected = !string.IsNullOrEmpty(options.RememberMe) && options.RememberMe.Equals("true", StringComparison.OrdinalIgnoreCase);
            // The project is already created on the server at this point, so a save failure
            // reports only that the local list could not be written.
            var retourEnregistrement = manager.EnregistrerServeursProjets();
            if (retourEnregistrement.IsOperationReussie == false)
            {
                Console.WriteLine(retourEnregistrement.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Passes the data-warehouse connection settings from the command (connection type, server,
        /// port, database, user, encrypted database password, charset) to the helper together with
        /// the project identity.
        /// </summary>
        private static async Task<int> ConfigureDatawarehouse(ConfigurerDatawarehouse options, ManagerProjetClient manager)
        {
            RetourAvecErreur<EnumTypeErreur> retour = await CommandLineTelbeZaHelper.ConfigurerDatawarehouse(options.Login, options.MotDePasseCrypted, options.NomServeur, options.NomCompte, options.NomProjet, options.TypeConnexion, options.Serveur, options.Port, options.NomBdd, options.UserId, options.MotDePasseBddCrypted, options.Charset, manager);

            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Starts the service through the helper; the command carries no options, and a failure
        /// prints its message and returns 100.
        /// </summary>
        private static int LaunchService()
        {
            RetourAvecErreur retour = CommandLineTelbeZaHelper.DemarrerService();
            if (retour.IsOperationReussie == false)
            {
                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            return 0;
        }

        /// <summary>
        /// Sets the center, API and authentication URLs through the console service. The
        /// admin-system password is checked first and may be asked for again on the console. The
        /// service client is created only after that check and is disposed in the finally block on
        /// every path.
        /// </summary>
        private static int ConfigureWebServers(ConfigurerServeursWeb options)
        {
            ServiceConsoleClient serviceClient = null;
            try
            {
                var retourConfig = InitialiserConfiguration(options);
                int codeRetour = retourConfig.code;
                ConfigurationServeur configServeur = retourConfig.config!;
                if (codeRetour != 0)
                    return codeRetour;

                // ValiderAuthentificationAdminSysteme may replace configServeur.PasswordCrypted
                // with the password typed at the prompt, so the console client below connects with
                // the corrected password.
                codeRetour = ValiderAuthentificationAdminSysteme(configServeur);
                if (codeRetour != 0)
                    return codeRetour;

                // TryGetRetour hands back the client only on success; on failure serviceClient
                // stays null and the finally block has nothing to dispose.
                var retourInitialisationService = CommandLineTelbeZaHelper.InitialiserServiceConsoleClient(configServeur);
                if (retourInitialisationService.TryGetRetour(out serviceClient) == false)
                {
                    Console.WriteLine(retourInitialisationService.MessageErreur);
                    return 100;
                }

                var retourConfigurationServeursWeb = CommandLineTelbeZaHelper.ConfigurerServeursWeb(serviceClient, options.CenterUrl, options.ApiUrl, options.AuthUrl);
                if (retourConfigurationServeursWeb.IsOperationReussie == false)
                {
                    Console.WriteLine(retourConfigurationServeursWeb.MessageErreur);
                    return 100;
                }

                // The connection tests run only on request. Their messages are printed when not
                // blank, but they do not change the exit code, which stays 0.
                if (options.WithTest)
                    CommandLineTelbeZaHelper.VerifierConnexionsServeursWeb(serviceClient).ForEach(retourTest =>
                    {
                        if (string.IsNullOrWhiteSpace(retourTest.MessageErreur) == false)
                            Console.WriteLine(retourTest.MessageErreur);
                    });

                return 0;
            }
            finally
            {
                serviceClient?.Dispose();
            }
        }

        /// <summary>
        /// Confirms the admin-system password over a temporary serialisation client: 0 when
        /// accepted; after one rejection it prompts once more, then 1 if it is still rejected; any
        /// other error gives 100. The client is disposed whatever the outcome.
        /// </summary>
        private static int ValiderAuthentificationAdminSysteme(ConfigurationServeur config)
        {
            ServiceSerialisationClient serviceClient = null;
            try
            {
                var retourInitialisationService = CommandLineTelbeZaHelper.InitialiserServiceSerialisationClient(config);
                if (retourInitialisationService.TryGetRetour(out serviceClient) == false)
                {
                    Console.WriteLine(retourInitialisationService.MessageErreur);
                    return 100;
                }
                RetourAvecErreur<EnumTypeErreur> retour = CommandLineTelbeZaHelper.ValiderMotDePasseAdminSysteme(serviceClient, config.PasswordCrypted);
                if (retour.IsOperationReussie == true)
                    return 0;

                // Only an authentication error justifies asking for the password; connection or
                // server errors end at once with the message.
                if (retour.Retour != EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(retour.MessageErreur);
                    return 100;
                }

                // The typed password is written back into the caller's configuration object, not
                // just used for this retry.
                config.PasswordCrypted = ConsoleGetMotDePasse();
                retour = CommandLineTelbeZaHelper.ValiderMotDePasseAdminSysteme(serviceClient, config.PasswordCrypted);

                if (retour.IsOperationReussie == true)
                    return 0;

                if (retour.Retour == EnumTypeErreur.ErreurAuthentification)
                {
                    Console.WriteLine(Traduction.rs_LoginMdpIncorrect);
                    return 1;
                }

                Console.WriteLine(retour.MessageErreur);
                return 100;
            }
            finally
            {
                serviceClient?.Dispose();
            }
        }

        /// <summary>
        /// Prints the long solution and range name followed by the full version, ending with a
        /// blank line.
        /// </summary>
        private static int Version()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Editeur.GetNomSolutionEtGammeLongue() + Environment.NewLine);
            sb.Append(Traduction.rs_Version + " : " + Editeur.VersionComplete + Environment.NewLine + Environment.NewLine);

            Console.Write(sb.ToString());

            return 0;
        }

        private static int Aide()
        {
            string entete = Editeur.GetNomSolutionEtGammeLongue() + " " + Editeur.VersionComplete;
            Console.Write(Traduction.rs_AideLigneCommandeTelbeZa, entete, Editeur.Copyright, AppDomain.CurrentDomain.FriendlyName);
            return 0;
        }

        /// <summary>
        /// Prints the product name as ASCII art, then a product section (publisher, build date,
        /// revision) and a system section (user, machine, domain, OS, 32/64-bit, CLR version).
        /// </summary>
        private static int Info()
        {
            new AsciiArtPetit().AfficherMessage("TelbeZa");
            Console.WriteLine();

            StringBuilder sb = new StringBuilder();

            sb.Append(Editeur.GetNomSolutionEtGammeLongue() + Environment.NewLine);
            sb.Append(Traduction.rs_Version + " : " + Editeur.VersionComplete + Environment.NewLine + Environment.NewLine);

            sb.Append(Traduction.rs_InformationsProduit + Environment.NewLine);
            sb.Append(Traduction.rs_Editeur + " : " + Editeur.Company + Environment.NewLine);
            sb.Append(Traduction.rs_DateDeCompilation + " : " + Editeur.GetDateCompilation() + Environment.NewLine);
            sb.Append(Traduction.rs_NumeroBuild + " : " + Editeur.GitRevision + Environment.NewLine + Environment.NewLine);

            sb.Append(Traduction.rs_InformationsSysteme + Environment.NewLine);
            sb.Append(Traduction.rs_NomUtilisateurWindows + " : " + Environment.UserName + Environment.NewLine);
            // Names of the local machine and user, read from DNS and the environment; no server is
            // contacted for this command.
            sb.Append(Traduction.rs_NomOrdinateurLocal + " : " + Dns.GetHostName() + Environment.NewLine);
            sb.Append(Traduction.rs_NomDomaineReseau + " : " + Environment.UserDomainName + Environment.NewLine);
            sb.Append(Traduction.rs_VersionSystemeExploitation + " : " + Environment.OSVersion.ToString() + Environment.NewLine);
            sb.Append(Traduction.rs_SystemeExploitation64Bits + " : " + (Environment.Is64BitOperatingSystem ? Traduction.rs_Oui : Traduction.rs_Non) + Environment.NewLine);
            sb.Append(Traduction.rs_Processus64Bits + " : " + (Environment.Is64BitProcess ? Traduction.rs_Oui : Traduction.rs_Non) + Environment.NewLine);
            sb.Append(Traduction.rs_VersionCLR + " : " + Environment.Version.ToString());

            Console.Write(sb.ToString());

            return 0;
        }
    }
