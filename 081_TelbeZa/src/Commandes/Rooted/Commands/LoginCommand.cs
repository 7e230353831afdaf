/*
 * Implements the `login` subcommand. It declares eight options for the server connection, the
 * account and the project, and checks that the three project options appear together. The handler
 * then either prints the stored connection or builds a new `Authentification` from the options. A
 * new connection is checked step by step: the serialisation service must start, the server
 * password must pass (when given), the account must exist and the project login must succeed (when
 * given). Only after all of these does it persist the connection for later CLI commands. Each
 * failure prints the error and returns a specific exit code.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Linq;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyKernel.BI.Service.Authentification;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.BI.Classe;
using Authentification = TelbeZa.BI.Classe.Authentification;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands
{
    internal static class LoginCommand
    {
        /// <summary>
        /// Server connection options. If they are omitted, the values default to localhost, port
        /// 9089 and no SSL.
        /// </summary>
        private static readonly Option<string> _OptLoginServeur;
        private static readonly Option<int> _OptLoginPort;
        private static readonly Option<bool> _OptLoginIsSSL;
        /// <summary>
        /// The default is null rather than empty, so "option not given" can be told apart from an
        /// explicitly empty password.
        /// </summary>
        private static readonly Option<string> _OptServerPassword;

        /// <summary>
        /// An empty default means no account was asked for. Appliquer then auto-selects an account
        /// only when the server has exactly one.
        /// </summary>
        private static readonly Option<string> _OptAccountName;

        /// <summary>
        /// These three project options must be given together or not at all. Validation enforces
        /// this.
        /// </summary>
        private static readonly Option<string> _OptProjectName;
        private static readonly Option<string> _OptProjectLogin;
        private static readonly Option<string> _OptProjectPassword;

        /// <summary>
        /// The options are built once and kept in static fields. Validation and Appliquer read
        /// parse results back through these same instances.
        /// </summary>
        static LoginCommand()
        {
            _OptLoginServeur = new Option<string>(name: "--host", getDefaultValue: () => "localhost",
                MyTranslation.FW.Traduction.rs_cli_NomOuAdresseServeur)
            {
                IsRequired = false
            };
            _OptLoginPort = new Option<int>(name: "--port", getDefaultValue: () => 9089,
                MyTranslation.FW.Traduction.rs_Port)
            {
                IsRequired = false
            };
            _OptLoginIsSSL = new Option<bool>(name: "--secure-connection",
                getDefaultValue: () => false, MyTranslation.FW.Traduction.rs_ConnexionSecuriseeSSL)
            {
                IsRequired = false
            };
            _OptServerPassword = new Option<string>(name: "--password", getDefaultValue: () => null,
                MyTranslation.FW.Traduction.rs_MotDePasseAdminServeur)
            {
                IsRequired = false
            };
            _OptAccountName = new Option<string>(name: "--account", getDefaultValue: () => "",
                MyTranslation.FW.Traduction.rs_NomDuCompte)
            {
                IsRequired = false
            };
            _OptProjectName = new Option<string>(name: "--project", getDefaultValue: () => "",
                MyTranslation.FW.Traduction.rs_NomDuProjet)
            {
                IsRequired = false
            };
            _OptProjectLogin = new Option<string>(name: "--project-login", getDefaultValue: () => "",
                MyTranslation.FW.Traduction.rs_Login)
            {
                IsRequired = false
            };
            _OptProjectPassword = new Option<string>(name: "--project-password", getDefaultValue: () => null,
                MyTranslation.FW.Traduction.rs_MotdePasse)
            {
                IsRequired = false
            };
        }

        /// <summary>
        /// Registers the command on the parent. The validator runs while the command line is
        /// parsed, so Appliquer is reached only when Validation leaves no error message.
        /// </summary>
        public static void Generer(Command parent)
        {
            var command = new Command("login", MyTranslation.FW.Traduction.rs_cli_DescriptionLogin);

            command.AddOption(_OptLoginServeur);
            command.AddOption(_OptLoginPort);
            command.AddOption(_OptLoginIsSSL);
            command.AddOption(_OptServerPassword);

            command.AddOption(_OptAccountName);

            command.AddOption(_OptProjectName);
            command.AddOption(_OptProjectLogin);
            command.AddOption(_OptProjectPassword);

            command.SetHandler(Appliquer);
            parent.AddCommand(command);

            command.AddValidator(Validation);
        }

        /// <summary>
        /// Reports at most one error, naming the first missing project option in the order project,
        /// login, password. Example: `--project P --project-login u` with no password passes the
        /// first two checks (both values are set) and fails the third, which names
        /// --project-password.
        /// </summary>
        private static void Validation(CommandResult symbolResult)
        {
            try
            {
                var nomProjet = symbolResult.GetValueForOption(_OptProjectName);
                var loginProjet = symbolResult.GetValueForOption(_OptProjectLogin);
                var passwordProjet = symbolResult.GetValueForOption(_OptProjectPassword);

                // An empty project name is fine only if the login is also empty and no password
                // was given. Any project password, even an empty string, counts as given because
                // the test is against null.
                if (string.IsNullOrEmpty(nomProjet))
                {
                    if (!string.IsNullOrEmpty(loginProjet) || passwordProjet != null)
                    {
                        symbolResult.ErrorMessage =
                            string.Format(
                                Traduction.rs_cli_Options0RequiseOptionsConnectionProjetNePeuventEtreRenseigneesIsolement,
                                _OptProjectName.Name);
                        return;
                    }
                }

                if (string.IsNullOrEmpty(loginProjet))
                {
                    if (!string.IsNullOrEmpty(nomProjet) || passwordProjet != null)
                    {
                        symbolResult.ErrorMessage =
                            string.Format(
                                Traduction.rs_cli_Options0RequiseOptionsConnectionProjetNePeuventEtreRenseigneesIsolement,
                                _OptProjectLogin.Name);
                        return;
                    }
                }
                
                // This check has no return after it because it is the last one. A message set here
                // is left as it is.
                if (passwordProjet is null)
                {
                    if (!string.IsNullOrEmpty(nomProjet) || !string.IsNullOrEmpty(loginProjet))
                    {
                        symbolResult.ErrorMessage =
                            string.Format(
                                Traduction.rs_cli_Options0RequiseOptionsConnectionProjetNePeuventEtreRenseigneesIsolement,
                                _OptProjectPassword.Name);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception raised while reading option values becomes the validation error,
                // so the command is rejected instead of crashing the parse.
                symbolResult.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Works in two modes. A bare `login` displays the stored connection; any option triggers a
        /// full new login.
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            // A single token means only the command name was typed, with no options. In that case
            // nothing is contacted or changed, and the stored connection is only read and
            // displayed.
            if (context.ParseResult.Tokens.Count == 1)
            {
                var retourVerif = Helper.RecupererAuthentification();
                if (!retourVerif.TryGetRetour(out var connexion))
                {
                    Prompt.ShowRetourAvecErreur(retourVerif);
                    return Task.FromResult((int)EnumExitCode.BadLoginOrPwd);
                }

                Prompt.ShowInformation(Traduction.rs_Connexion + " :" + Environment.NewLine);
                // Tells the user whether the stored connection carries a server password, without
                // showing it.
                if (string.IsNullOrEmpty(connexion.PasswordSysteme))
                    Prompt.ShowInformation(Traduction.rs_cli_NonAuthentifiedSurServeurAvecPwd);
                else
                    Prompt.ShowInformation(Traduction.rs_cli_AuthentifiedSurServeurAvecPwd);
                Prompt.ShowInformation(Traduction.rs_cli_NomOuAdresseServeur + " : " + connexion.Serveur);
                Prompt.ShowInformation(Traduction.rs_Port + " : " + connexion.Port);
                Prompt.ShowInformation(Traduction.rs_ConnexionSecuriseeSSL + " : " + connexion.IsSSL);
                Prompt.ShowInformation(Traduction.rs_NomDuCompte + " : " + connexion.Compte);
                Prompt.ShowInformation(Traduction.rs_NomDuProjet + " : " + connexion.Projet);
                Prompt.ShowInformation(Traduction.rs_Login + " : " + connexion.LoginProjet);

                return Task.FromResult((int)EnumExitCode.OK);
            }

            string serveur = context.ParseResult.GetValueForOption(_OptLoginServeur) ?? "";
            string nomCompte = context.ParseResult.GetValueForOption(_OptAccountName) ?? "";
            int port = context.ParseResult.GetValueForOption(_OptLoginPort);
            bool isSSL = context.ParseResult.GetValueForOption(_OptLoginIsSSL);
            // The password is encrypted before it is stored or compared. When it is absent it
            // becomes empty, and that empty value later skips the server-password check.
            string? serverPassword = context.ParseResult.GetValueForOption(_OptServerPassword);
            if (serverPassword != null)
            {
                serverPassword = MyDES.Crypter(serverPassword);
            }
            else serverPassword = "";

            string nomProjet = context.ParseResult.GetValueForOption(_OptProjectName) ?? "";
            string loginProjet = context.ParseResult.GetValueForOption(_OptProjectLogin) ?? "";
            string? passwordProjet = context.ParseResult.GetValueForOption(_OptProjectPassword);
            if (passwordProjet != null)
            {
                // Unlike the server password, the project password is encrypted with the project
                // login passed as the second argument. This means the same password with a
                // different login gives different input.
                passwordProjet = MyDES.Crypter(passwordProjet, loginProjet);
            }
            else passwordProjet = "";


            // Compte is left unset here and is filled in only after the account has been resolved
            // against the server's list.
            var connexionSaisie = new Authentification
            {
                Serveur = serveur,
                Port = port,
                IsSSL = isSSL,
                PasswordSysteme = serverPassword,
                Projet = nomProjet,
                LoginProjet = loginProjet,
                PasswordProjet = passwordProjet
            };

            // The same configuration is reused by every client below, so all calls target the
            // host, port and SSL setting given on the command line.
            var configServeur = Helper.CreerConfigurationServeur(connexionSaisie);

            // The `using var` declaration disposes the client when the method returns, on every
            // return path below.
            using var serviceSerialisationMivanoClient =
                new ServiceSerialisationClient(configServeur, new ServiceSerialisationCallBackBouchon());
            {
                var retInitialiser =
                    serviceSerialisationMivanoClient.Initialiser(EnumProduit.TelbeZa, true);
                // A failure to start the service is reported as a bad login rather than a general
                // exception.
                if (!retInitialiser.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retInitialiser);
                    return Task.FromResult((int)EnumExitCode.BadLoginOrPwd);
                }

                //verif password serveur
                if (!string.IsNullOrEmpty(serverPassword))
                {
                    // Runs only when --password was supplied. Without it, the login continues with
                    // no server-side password check.
                    var retVerif = Helper.ValiderMotDePasseServeur(configServeur, serviceSerialisationMivanoClient);
                    if (!retVerif.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retVerif);
                        return Task.FromResult((int)EnumExitCode.BadLoginOrPwd);
                    }
                }

                // The account list is needed even when no account was named, because it decides
                // whether one can be auto-selected.
                var retCompte = serviceSerialisationMivanoClient.GetComptes();
                if (!retCompte.TryGetRetour(out List<ComptePresentation>? listeCompte))
                {
                    Prompt.ShowRetourAvecErreur(retCompte);
                    return Task.FromResult((int)EnumExitCode.Exception);
                }
                
                ComptePresentation? compteSelectionne = null;

                //Sélection du compte
                if (!string.IsNullOrEmpty(nomCompte))
                {
                    // The match ignores case. Example: `--account sales` finds an account named
                    // "Sales".
                    compteSelectionne = listeCompte.FirstOrDefault(c =>
                        string.Equals(c.NomCompte, nomCompte, StringComparison.OrdinalIgnoreCase));

                    if (compteSelectionne == null)
                    {
                        Prompt.ShowInformation(string.Format(Traduction.rs_cli_CompteIntrouvable0Serveur1,nomCompte,serveur));
                        return Task.FromResult((int)EnumExitCode.Exception);
                    }
                }
                else if (listeCompte.Count == 1)
                {
                    // With no --account and exactly one account on the server, that account is
                    // chosen. With several accounts and none named, no account is chosen.
                    compteSelectionne = listeCompte.First();
                }
                
                // The server's spelling of the name is stored, not the user's. An empty string is
                // stored when no account was chosen.
                connexionSaisie.Compte = compteSelectionne?.NomCompte ?? "";
                
                //select project
                if (!string.IsNullOrEmpty(nomProjet))
                {
                    // Projects are listed per account, so a project cannot be resolved without an
                    // account. This can happen when several accounts exist and --account was
                    // omitted.
                    if (compteSelectionne == null)
                    {
                        Prompt.ShowInformation(Traduction.rs_cli_UnCOmpteDoitEtreSelectionnedPourSelectProjet);
                        return Task.FromResult((int)EnumExitCode.Exception);
                    }
                    
                    using var serviceAuthentificationClient = new ServiceAuthentificationClient(configServeur,
                        new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);

                    var retInitClient = serviceAuthentificationClient.Initialiser(true);
                    // Only an `Error` result aborts here. Any other result lets the login
                    // continue.
                    if (retInitClient.Resultat == EnumRetour.Error)
                    {
                        Prompt.ShowRetourAvecErreur(retInitClient.ToRetourAvecErreur());
                        return Task.FromResult((int)EnumExitCode.Exception);
                    }

                    using var serveurMivanoPersistanceLicenceSimple =
                        MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicenceSimple.Fabriquer(configServeur);

                    // Projects are fetched through a separate persistence object that is also
                    // disposed on method exit, using the selected account's Id.
                    var retProject = serveurMivanoPersistanceLicenceSimple.GetProjectsByAccount(compteSelectionne.Id);

                    if (!retProject.TryGetRetour(out var listeProject))
                    {
                        Prompt.ShowRetourAvecErreur(retProject);
                        return Task.FromResult((int)EnumExitCode.Exception);
                    }

                    // The match ignores case. An empty project list also counts as "not found",
                    // since `All` is true for an empty sequence.
                    if (listeProject.All(p => !string.Equals(p.Nom, nomProjet, StringComparison.OrdinalIgnoreCase)))
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false,
                            string.Format(Traduction.rs_Projet0Introuvable, nomProjet)));
                        return Task.FromResult((int)EnumExitCode.Exception);
                    }
                    
                    // The project name given by the user, not the server's spelling, goes into the
                    // token.
                    var retAuth =
                        serviceAuthentificationClient.Authentifier(
                            compteSelectionne.NomCompte, //authentification first sur le compte
                            loginProjet,
                            passwordProjet,
                            false,
                            new Jeton(nomProjet, loginProjet, EnumProduit.TelbeZa),
                            true, //Check Password Expiry 
                            false,
                            true,
                            false,
                            false);

                    // A rejected project login leaves any previously stored connection untouched,
                    // because nothing has been saved yet.
                    if (!retAuth.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retAuth);
                        return Task.FromResult((int)EnumExitCode.BadLoginOrPwd);
                    }
                }
                
                // The connection is persisted only after every check above has passed, replacing
                // whatever the CLI had stored before.
                var groupe = connexionSaisie.Enregistrer();
                var retEnreg =
                    FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(groupe.ToGroupePersistantDico());
                
                if (!retEnreg.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retEnreg);
                    return Task.FromResult((int)EnumExitCode.Exception);
                }

                Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
                return Task.FromResult((int)EnumExitCode.OK);
            }
        }
    }
}
