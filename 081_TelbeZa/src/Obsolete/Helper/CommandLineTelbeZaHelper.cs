/*
 * Turns console arguments into a command object, and runs the operations those commands stand for
 * against a remote server. The operations cover semicolon-separated import and export of licence
 * users and groups, and of project users, groups and attributes. Others add, change or remove
 * single users, create accounts and projects, set up a MySQL data-warehouse connection, start the
 * local service, and set or test web server addresses. Licence operations resolve an account
 * through an authentication client, then fetch the full system account after checking the admin
 * password. Project operations go through GetProjetCharge, which picks a configured server and
 * project, authenticates and loads the project with its complete user management. Single-user
 * commands build a two-row list, an empty row then the data row, and feed it to the same import
 * pipelines the files use.
 */
using MyKernel.BI.BI.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using CommandLine;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyData.BI.Persistance.Classe;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Requeteur;
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using TelbeZa.Obsolete.Commande;

namespace TelbeZa.Obsolete.Helper
{
    /// <summary>
    /// Holds no fields of its own: all server and project state comes in through the
    /// ManagerProjetClient, ManagerProjetAdministrator or ConfigurationServeur arguments, and each
    /// service client is created and disposed inside the method that uses it.
    /// </summary>
    internal static class CommandLineTelbeZaHelper
    {
        /// <summary>
        /// Verb and option names of the command line; of these, only HELP_COMMANDE_LINE and
        /// IMPORT_PROJECT_LICENSE_USERS are read in this class, for the usage hint and the spelling
        /// alias in Parse.
        /// </summary>
        internal const string HELP_COMMANDE_LINE = "--help";
        internal const string VERSION_COMMANDE_LINE = "--version";
        internal const string INFO_COMMANDE_LINE = "--info";
        internal const string ADDPROJECTSERVER_COMMANDE_LINE = "add-project-server";
        internal const string EXPORT_LICENSE_GROUPS = "export-license-groups";
        internal const string EXPORT_LICENSE_USERS = "export-license-users";
        internal const string EXPORT_PROJECT_USERS = "export-project-users";
        internal const string EXPORT_PROJECT_GROUPS_USERS = "export-project-groups-users";
        internal const string IMPORT_LICENSE_GROUPS = "import-license-groups";
        internal const string IMPORT_LICENSE_USERS = "import-license-users";
        internal const string IMPORT_PROJECT_USERS = "import-project-users";
        /// <summary>
        /// Parse rewrites the argument import-project-licence-users to this value before parsing,
        /// so both spellings reach the same verb.
        /// </summary>
        public const string IMPORT_PROJECT_LICENSE_USERS = "import-project-license-users";
        internal const string IMPORT_PROJECT_GROUP_USERS = "import-project-groups-users";
        internal const string IMPORT_PROJECT_ATTRIBUTES_USERS = "import-project-attributes-users";
        internal const string EXPORT_PROJECT_ATTRIBUTES_USERS = "export-project-attributes-users";
        internal const string IMPORT_PROJECT_ATTRIBUTES_GROUPS = "import-project-attributes-groups";
        internal const string EXPORT_PROJECT_ATTRIBUTES_GROUPS = "export-project-attributes-groups";
        internal const string ADD_PROJECT_USER = "add-project-user";
        internal const string ADD_LICENSE_USER = "add-license-user";
        internal const string MODIFY_LICENSE_USER = "modify-license-user";
        internal const string REMOVE_LICENSE_USER = "remove-license-user";
        internal const string REFRESH_CONNECTIONS_TOKENS = "refresh-connections-tokens";
        internal const string VERIFY_OBSOLESCENCE = "verify-obsolescence";
        internal const string CREATE_ACCOUNT = "create-account";
        internal const string CREATE_PROJECT = "create-project";
        internal const string CONFIGURE_DATAWAREHOUSE = "configure-dw";
        internal const string LAUNCH_SERVICE = "launch-service";
        internal const string CONFIGURE_WEBSERVERS = "configure-webservers";

        /// <summary>
        /// Normalises the arguments, parses them against the fixed list of command types and
        /// returns the matching command, or null after printing an error and a usage hint. The args
        /// array is rewritten in place, so the caller sees the normalised values afterwards.
        /// </summary>
        internal static CommandeGeneriqueBase Parse(string[] args)
        {
            //--------------------------------------------------------------------------
            //On remplace les arguments spécifiant +sieurs mots par leurs syntaxes avec des tirets.
            //Exemple --SecureConnection devient --secure-connection
            //--------------------------------------------------------------------------
            for (var i = 0; i < args.Length; i++)
            {
                // Whole-argument comparison, exact and case-sensitive: only an argument equal to
                // this spelling is replaced.
                if (args[i] == "import-project-licence-users")
                {
                    args[i] = IMPORT_PROJECT_LICENSE_USERS;
                }

                // Each argument goes through the three camel-case replacements with
                // InvariantCultureIgnoreCase, so --SecureConnection, --SECURECONNECTION and
                // --secureconnection all come out as --secure-connection.
                args[i] = StringHelper.Remplacer(args[i], "--SecureConnection", "--secure-connection", StringComparison.InvariantCultureIgnoreCase);
                args[i] = StringHelper.Remplacer(args[i], "--certificatedomain", "--certificate-domain", StringComparison.InvariantCultureIgnoreCase);
                args[i] = StringHelper.Remplacer(args[i], "--rememberme", "--remember-me", StringComparison.InvariantCultureIgnoreCase);
            }
            // Built-in help and version handling are off, so only the types listed in
            // ParseArguments can match, and option names are compared without regard to case.
            var parser = new Parser(with =>
            {
                with.AutoHelp = false;
                with.AutoVersion = false;
                with.CaseSensitive = false;
            });
            // Stays null unless the parsed value is a CommandeGeneriqueBase; every failure path
            // returns this null.
            CommandeGeneriqueBase options = null;
            // Each type in this list is a candidate verb; a new command only becomes reachable
            // once its type is added here.
            var parserResult = parser.ParseArguments(args, typeof(ExporterProjetAttributsUtilisateurs), typeof(ExporterProjetAttributsGroupes),
                typeof(ImporterProjetAttributUtilisateur), typeof(ImporterProjetAttributGroupes), typeof(ImportProjetLicenceUtilisateurs),
                typeof(ExporterProjetGroupesUtilisateurs), typeof(ImporterProjetGroupeUtilisateur), typeof(ExporterProjetUtilisateurs), typeof(ImporterProjetUtilisateurs),
                typeof(ExporterLicenceUtilisateur), typeof(ImporterLicenceUtilisateurs), typeof(ExporterLicenceGroupe), typeof(ImporterLicenceGroupes),
                typeof(AjouterServeurDeProjet), typeof(AjouterUtilisateurProjet), typeof(AjouterUtilisateurLicence), typeof(ModifierUtilisateurLicence), typeof(SupprimerUtilisateurLicence),
                typeof(RafraichirTokensConnexions), typeof(VerifierObsolescence),
                typeof(CreerCompte), typeof(CreerProjet), typeof(ConfigurerDatawarehouse), typeof(LancerService), typeof(ConfigurerServeursWeb),
                typeof(InfoCommand), typeof(HelpCommand), typeof(TelbeZa.Obsolete.Commande.VersionCommand));

            // MapResult sends a parsed CommandeGeneriqueBase to ConvertirGenerique, which stores
            // it and yields true, and maps any other outcome to false. The extra NotParsed test
            // also triggers the message when parsing failed.
            if (!parserResult
                .MapResult(
                    (CommandeGeneriqueBase opts) => ConvertirGenerique(opts, out options),
                    _ => false)
                || parserResult.Tag == ParserResultType.NotParsed)
            {
                // The hint names the running executable, for example "app.exe --help" when the
                // domain's friendly name is app.exe.
                var usage = AppDomain.CurrentDomain.FriendlyName + " " + HELP_COMMANDE_LINE;
                // The rejected line is echoed back with its arguments joined by single spaces,
                // after the in-place normalisation above.
                var textErreur = string.Format(Traduction.rs_LigneCommande0Invalide, string.Join(" ", args)) + Environment.NewLine + string.Format(Traduction.rs_UtiliserCommand0PourSyntaxe, usage);
                Console.WriteLine(textErreur);
            }
            return options;
        }

        /// <summary>
        /// Adapter for MapResult, which needs a function returning a value: it hands the parsed
        /// command out through the out parameter and always reports true.
        /// </summary>
        private static bool ConvertirGenerique(CommandeGeneriqueBase opts, out CommandeGeneriqueBase options)
        {
            options = opts;
            return true;
        }

        /// <summary>
        /// Resolves the system account for licence operations and returns it with
        /// EnumTypeErreur.Succes, or null with an error code. Every failure maps to ErreurImprevue
        /// except those from GetCompteSysteme, whose own code, such as ErreurAuthentification for a
        /// wrong admin password, is passed through.
        /// </summary>
        private static RetourAvecErreur<(CompteSysteme, EnumTypeErreur)> InitialiserGestionCompte(ConfigurationServeur serveurConfiguration, string account)
        {
            using (var serviceAuth = new ServiceAuthentificationClient(serveurConfiguration, EnumProduit.TelbeZa))
            {
                // Initialiser(true) runs before any other call on the client; an Erreur result
                // stops here with the client's message.
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<(CompteSysteme, EnumTypeErreur)>((null, EnumTypeErreur.ErreurImprevue), false, retourAppConfig.Message);
                }
                // A null or empty account name falls back to the name the server reports through
                // GetNomCompte.
                if (string.IsNullOrEmpty(account))
                {
                    var retourNomCompte = serviceAuth.GetNomCompte();
                    if (retourNomCompte.IsOperationReussie)
                    {
                        account = retourNomCompte.Retour;
                    }
                    else
                    {
                        return new RetourAvecErreur<(CompteSysteme, EnumTypeErreur)>((null, EnumTypeErreur.ErreurImprevue), false, retourNomCompte.MessageErreur);
                    }
                }

                var compteInformations = serviceAuth.GetInfoCompteByName(account);
                if (!compteInformations.IsOperationReussie)
                {
                    return new RetourAvecErreur<(CompteSysteme, EnumTypeErreur)>((null, EnumTypeErreur.ErreurImprevue), false, compteInformations.MessageErreur);
                }

                // GetCompteSysteme opens a separate serialisation client and checks the configured
                // admin password before reading the full account by the Id found here.
                var retourCompteSysteme = GetCompteSysteme(serveurConfiguration, compteInformations.Retour);
                if (!retourCompteSysteme.IsOperationReussie)
                {
                    return new RetourAvecErreur<(CompteSysteme, EnumTypeErreur)>((null, retourCompteSysteme.Retour.erreur), false, retourCompteSysteme.MessageErreur);
                }

                return (retourCompteSysteme.Retour.compte, EnumTypeErreur.Succes);
            }
        }

        /// <summary>
        /// Same account resolution as InitialiserGestionCompte written out in place, followed by
        /// reading the file, then checking and importing its rows as licence groups through
        /// ImportGroupeLicence.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ImportLicenseGroup(ConfigurationServeur serveurConfiguration, string account, string cheminFichier, EnumTypeImport typeImport)
        {
            using (var serviceAuth = new ServiceAuthentificationClient(serveurConfiguration, EnumProduit.TelbeZa))
            {
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourAppConfig.Message);
                }
                if (string.IsNullOrEmpty(account))
                {
                    var retourNomCompte = serviceAuth.GetNomCompte();
                    if (retourNomCompte.IsOperationReussie)
                    {
                        account = retourNomCompte.Retour;
                    }
                    else
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourNomCompte.MessageErreur);
                    }
                }

                var compteInformations = serviceAuth.GetInfoCompteByName(account);
                if (!compteInformations.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, compteInformations.MessageErreur);
                }

                var retourCompteSysteme = GetCompteSysteme(serveurConfiguration, compteInformations.Retour);
                if (!retourCompteSysteme.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(retourCompteSysteme.Retour.erreur, false, retourCompteSysteme.MessageErreur);
                }

                var lignes = new List<List<string>>();
                (bool isSource, IEnumerable<string> Lignes) retourLireLignes = FileHelper.LireLigne(cheminFichier, Encoding.Default);
                // A missing or unreadable source returns SourceIntrouvable with no message and
                // before any server call for the import.
                if (!retourLireLignes.isSource)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
                }
                foreach(var ligne in retourLireLignes.Lignes)
                {
                    // Each line is split on every ';' with no quote handling, and every line, the
                    // first included, becomes a row handed to the importer.
                    var split = ligne.Split(';');
                    lignes.Add(split.ToList());
                }

                using (var serial = new ServiceSerialisationClient(serveurConfiguration.Serveur, serveurConfiguration.Port, serveurConfiguration.IsSSL, new ServiceSerialisationCallBackBouchon()))
                {
                    // The importer receives the client before Initialiser runs; the initialisation
                    // result is checked before any row is verified or imported.
                    var import = new ImportGroupeLicence(serveurConfiguration, serial, retourCompteSysteme.Retour.compte, typeImport);
                    var resultInit = serial.Initialiser(EnumProduit.TelbeZa, true);
                    if (!resultInit.IsOperationReussie)
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultInit.MessageErreur);
                    }
                    // All rows are verified and transformed first; a validation failure returns
                    // ErreurValidationFichier and Importer is never called.
                    var resultVerifParse = import.VerifierEtTransformerLignes(lignes);
                    if (!resultVerifParse.IsOperationReussie)
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, resultVerifParse.MessageErreur);
                    }
                    var retourImport = import.Importer();
                    // Only an Erreur result counts as failure; any other Resultat value is
                    // reported as Succes.
                    if (EnumRetour.Erreur == retourImport.Resultat)
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImport.Message);
                    }
                    return EnumTypeErreur.Succes;
                }
            }
        }

        /// <summary>
        /// Reads the file as ';'-split rows after resolving the account, then hands the rows to
        /// ImporterLignesLicenceUser, the same pipeline used by AjouterLicenseUser and
        /// ModifierLicenseUser.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ImportLicenseUser(ConfigurationServeur serveurConfiguration, string account, string cheminFichier, EnumTypeImport typeImport, bool isPublier)
        {
            var retourLireCompte = InitialiserGestionCompte(serveurConfiguration, account);
            if (!retourLireCompte.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(retourLireCompte.Retour.Item2, false, retourLireCompte.MessageErreur);
            }
            var compte = retourLireCompte.Retour.Item1;
            var lignes = new List<List<string>>();
            (bool isSource, IEnumerable<string> Lignes) retourLireLignes = FileHelper.LireLigne(cheminFichier, Encoding.Default);
            if (!retourLireLignes.isSource)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
            }
            foreach (var ligne in retourLireLignes.Lignes)
            {
                var split = ligne.Split(';');
                lignes.Add(split.ToList());
            }
            return ImporterLignesLicenceUser(serveurConfiguration, compte, lignes, typeImport, isPublier);
        }

        /// <summary>
        /// Verifies and imports licence-user rows, then, when isPublier is set, sends the affected
        /// users with the account's categories to ProcessLicence. A failure in the publishing step
        /// is returned even though the import itself has already gone through.
        /// </summary>
        private static RetourAvecErreur<EnumTypeErreur> ImporterLignesLicenceUser(ConfigurationServeur serveurConfiguration, CompteSysteme compte, List<List<string>> lignes, EnumTypeImport typeImport, bool isPublier)
        {
            using (var serial = new ServiceSerialisationClient(serveurConfiguration.Serveur, serveurConfiguration.Port, serveurConfiguration.IsSSL, new ServiceSerialisationCallBackBouchon()))
            {
                var import = new ImportUsersLicence(serial, compte, typeImport, serveurConfiguration);

                var taskInit = serial.Initialiser(EnumProduit.TelbeZa, true);
                if (!taskInit.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, taskInit.MessageErreur);
                }
                var verifications = import.VerifierEtTransformerLignes(lignes);
                if (!verifications.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, verifications.MessageErreur);
                }
                var retourImportUtilisateurs = import.Importer();
                if (EnumRetour.Erreur == retourImportUtilisateurs.Resultat)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImportUtilisateurs.Message);
                }

                // Publishing rebuilds UtilisateurSysteme objects for the imported rows, fetches
                // the account's categories and calls ProcessLicence with the account's licence
                // key.
                if (isPublier)
                {
                    var usersDTO = import.CreerUtilisateursLicence(compte.Id);
                    var users = new List<UtilisateurSysteme>();
                    // For any import type other than Modification, every DTO from
                    // CreerUtilisateursLicence is converted into a UtilisateurSysteme.
                    if (typeImport != EnumTypeImport.Modification)
                    {
                        users = usersDTO.Select(u =>
                        {
                            var user = new UtilisateurSysteme();
                            user.InitialiserFromDTO(u);
                            return user;
                        }).ToList();
                    }
                    else
                    {
                        // For Modification the account is read again and only the stored user
                        // whose login equals the first DTO's login is published, which matches the
                        // single row built by ModifierLicenseUser.
                        var reGetCompte = serial.GetCompteSysteme(compte.Id);
                        if (!reGetCompte.IsOperationReussie)
                        {
                            return reGetCompte.ToRetour<EnumTypeErreur>();
                        }
                        var user = reGetCompte.Retour.Utilisateurs.FirstOrDefault(u => u.Login == usersDTO.First().Login);
                        users.Add(user);
                    }

                    var retourCategories = serial.GetCategoriesDuCompte(compte.Id);
                    if (!retourCategories.IsOperationReussie)
                    {
                        return retourCategories.ToRetour<EnumTypeErreur>();
                    }
                    // Each category returned for the account is copied field by field into a new
                    // CategorieSysteme, the type ProcessLicence takes.
                    var categories = retourCategories.Retour.Select(c => new CategorieSysteme(c.IsLocatif, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside)).ToList();
                    var retourProcessLicence = serial.ProcessLicence(compte.CleLicence, users, categories);
                    if (!retourProcessLicence.IsOperationReussie)
                    {
                        return retourProcessLicence.ToRetour<EnumTypeErreur>();
                    }
                }
            }
            // Reached both after publishing and when isPublier is false.
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Brings the account's licence users into the loaded project. Licence users not yet linked
        /// are matched to project users, which are then updated, or are added as new project users.
        /// The whole user management is saved at the end.
        /// </summary>
        internal static RetourAvecErreur<EnumTypeErreur> ImportProjetLicenceUtilisateurs(string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur, retourProjetCharge.DetailErreur);
            }
            var sourceClientCharge = retourProjetCharge.Retour.Item1;
            var compte = sourceClientCharge.Serveur.Compte;
            var projet = retourProjetCharge.Retour.Item2;
            using (var serviceSerialisation = new ServiceSerialisationClient(sourceClientCharge.Configuration, new ServiceSerialisationCallBackBouchon()))
            {
                var resultInit = serviceSerialisation.Initialiser(EnumProduit.TelbeZa, true);
                if (!resultInit.IsOperationReussie)
                {
                    return resultInit.ToRetour(EnumTypeErreur.ErreurImprevue);
                }

                // An account with no licence user returns AucunUserLicence and changes nothing in
                // the project.
                var result = serviceSerialisation.GetUtilisateursDuCompte(compte.Id);
                if (result.Retour.Count == 0)
                {
                    return EnumTypeErreur.AucunUserLicence;
                }

                // Project users already tied to a licence user carry an IdUtilisateurLicence other
                // than -1; their Sid, email and login keep licence users from being selected
                // again.
                var utilisateursNonSelectionnables = projet.GestionUtilisateurs.Utilisateurs.Where(u => u.IdUtilisateurLicence != -1);

                // AD licence users are kept unless an already linked AD project user has the same
                // Sid; for example, licence user Sid S1 is skipped when a linked AD project user
                // has Sid S1.
                var usersAndId = result.Retour.Where(u => u.IsAD && !utilisateursNonSelectionnables.Where(uns => uns.IsAD).Select(uns => uns.Sid).Contains(u.Sid)).ToList();
                // All AD users leave the list here, so the two following selections only see
                // non-AD licence users.
                result.Retour.RemoveAll(u => u.IsAD);
                // Non-AD licence users with an email are kept unless that email belongs to an
                // already linked non-AD project user.
                var usersAndMailDifferentLogin = result.Retour.Where(u => !u.IsAD && !string.IsNullOrEmpty(u.Email) && !utilisateursNonSelectionnables.Where(uns => !uns.IsAD && !string.IsNullOrEmpty(u.Email)).Select(uns => uns.Email).Contains(u.Email)).ToList();
                // Removes the users just selected, so the login-based step below cannot pick them
                // a second time; what remains are non-AD users without email or whose email is
                // already linked.
                result.Retour.RemoveAll(u => !u.IsAD && !string.IsNullOrEmpty(u.Email) && !utilisateursNonSelectionnables.Where(uns => !uns.IsAD && !string.IsNullOrEmpty(uns.Email)).Select(uns => uns.Email).Contains(u.Email));
                // Of the remaining users, those whose login is not the login of a linked project
                // user are appended. For example, a user with no email and login jdoe is added to
                // the list when no linked project user has login jdoe.
                usersAndMailDifferentLogin.AddRange(result.Retour.Where(u => !utilisateursNonSelectionnables.Where(uns => !string.IsNullOrEmpty(uns.Login)).Select(uns => uns.Login).Contains(u.Login)).ToList());
                // Changes are collected in these two lists and applied only after both loops, so
                // matching always runs against the project as it was loaded.
                var usersAAjouter = new List<Utilisateur>();
                var usersAMettreAJour = new List<(Utilisateur user, UserLicenceDTO userTelbeZa)>();

                //users AD
                using (var identityProvider = new ServiceIdentityProviderClient(sourceClientCharge.Configuration, compte.GetConfigurationIdentityProvider(), new ServiceIdentityProviderCallBackBouchon()))
                {
                    // Each AD licence user is looked up in the identity provider by login; when
                    // the lookup fails, the user is skipped without any error.
                    foreach (var userTelbeZa in usersAndId)
                    {
                        var retourUserAD = identityProvider.GetInfoUtilisateurByNom(userTelbeZa.Login, true);
                        if (retourUserAD.IsOperationReussie)
                        {
                            var infoUser = retourUserAD.Retour;
                            // An existing project user with the directory Sid is updated from the
                            // licence data; otherwise a new user is built from the directory's
                            // fields and linked through IdUtilisateurLicence.
                            var userExistant = projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(infoUser.Sid);
                            if (userExistant != default)
                            {
                                usersAMettreAJour.Add((userExistant, userTelbeZa));
                            }
                            else
                            {
                                var userImport = new Utilisateur(projet, projet.GestionUtilisateurs)
                                {
                                    Login = infoUser.Login,
                                    NomUtilisateur = infoUser.Nom,
                                    Prenom = infoUser.Prenom,
                                    Email = infoUser.Email,
                                    Sid = infoUser.Sid,
                                    IsActif = infoUser.IsActif,
                                    IdUtilisateurLicence = userTelbeZa.Id,
                                };
                                usersAAjouter.Add(userImport);
                            }
                        }
                    }

                    // Non-AD matching tries email first, then login, then exact last and first
                    // name. For example, a licence user with an email found on no project user but
                    // a login held by one is paired with that user.
                    foreach (var userTelbeZa in usersAndMailDifferentLogin)
                    {
                        Utilisateur userExistant = null;
                        if (!string.IsNullOrEmpty(userTelbeZa.Email))
                        {
                            userExistant = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.Email == userTelbeZa.Email);
                        }
                        
                        if(userExistant == null)
                        {
                            if (!string.IsNullOrEmpty(userTelbeZa.Login))
                            {
                                userExistant = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.Login == userTelbeZa.Login);
                            }
                            if (userExistant == null)
                            {
                                // Plain == comparison, so the name match is exact and
                                // case-sensitive.
                                userExistant = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.NomUtilisateur == userTelbeZa.Nom && u.Prenom == userTelbeZa.Prenom);
                            }
                        }

                        if (userExistant == null)
                        {
                            var userImport = new Utilisateur(projet, projet.GestionUtilisateurs)
                            {
                                Login = userTelbeZa.Login,
                                NomUtilisateur = userTelbeZa.Nom,
                                Prenom = userTelbeZa.Prenom,
                                Email = userTelbeZa.Email,
                                IsActif = userTelbeZa.IsActive,
                                IdUtilisateurLicence = userTelbeZa.Id,
                            };
                            usersAAjouter.Add(userImport);
                        }
                        else
                        {
                            usersAMettreAJour.Add((userExistant, userTelbeZa));
                        }
                    }
                    // New users go through AjouterUtilisateurAGestionEtGroupeBase, and each pair
                    // is overwritten by MAJ, which also sets IdUtilisateurLicence.
                    usersAAjouter.ForEach(u => projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(u));
                    usersAMettreAJour.ForEach(t =>
                    {
                        MAJ(t.user, t.userTelbeZa);
                    });
                }
            }
            // Saving happens after both service clients are disposed. The project's persistence
            // must be a PersistanceMySystemClientProgramation, otherwise the cast throws.
            var sauvegarde = ((PersistanceMySystemClientProgramation)sourceClientCharge.PersistanceProjet.GetPersistance()).EnregistrerUtilisateurs(projet.GestionUtilisateurs, true, false);
            if (!sauvegarde.IsOperationReussie)
            {
                return sauvegarde.ToRetour(EnumTypeErreur.ErreurImprevue);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Loads the project, reads the file and splits each line with SplitInterne, using ';' as
        /// separator and '"' as both delimiter characters. Where the other project imports use a
        /// plain Split, this one passes the rows with the project's user management and attributes
        /// to ImportUtilisateurAttributProjet.
        /// </summary>
        internal static RetourAvecErreur<EnumTypeErreur> ImportProjectAttributesUsers(string login, string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur);
            }
            var lignes = new List<List<string>>();
            (bool isSource, IEnumerable<string> Lignes) retourLireLignes = FileHelper.LireLigne(cheminFichier, Encoding.Default);
            if (!retourLireLignes.isSource)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
            }
            // ToArray materialises all lines before any splitting starts.
            foreach (var ligne in retourLireLignes.Lignes.ToArray())
            {
                var split = TraitementTexte.SplitInterne(ligne, ";", '"', '"').ToArray();
                lignes.Add(split.ToList());
            }

            // Item1 is the loaded source, Item3 the server configuration and Item2 the project, as
            // built by GetProjetCharge.
            var import = new ImportUtilisateurAttributProjet(retourProjetCharge.Retour.Item1, retourProjetCharge.Retour.Item3, retourProjetCharge.Retour.Item2.GestionUtilisateurs, retourProjetCharge.Retour.Item2.Attributs);
            var verifications = import.VerifierEtTransformerLignes(lignes);
            if (!verifications.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, verifications.MessageErreur);
            }
            var retourImportUtilisateurs = import.Importer();
            if (EnumRetour.Erreur == retourImportUtilisateurs.Resultat)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImportUtilisateurs.Message);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Same flow as ImportProjectAttributesUsers, including the quote-aware split, but the rows
        /// go to ImportGroupeAttributProjet for group attributes.
        /// </summary>
        internal static RetourAvecErreur<EnumTypeErreur> ImportProjectAttributesGroups(string login,string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur);
            }
            var lignes = new List<List<string>>();
            var (isSource, Lignes) = FileHelper.LireLigne(cheminFichier, Encoding.Default);
            if (!isSource)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
            }
            foreach (var ligne in Lignes.ToArray())
            {
                var split = TraitementTexte.SplitInterne(ligne, ";", '"', '"').ToArray();
                lignes.Add(split.ToList());
            }
            var import = new ImportGroupeAttributProjet(retourProjetCharge.Retour.Item1, retourProjetCharge.Retour.Item3, retourProjetCharge.Retour.Item2.GestionUtilisateurs, retourProjetCharge.Retour.Item2.Attributs);
            var verifications = import.VerifierEtTransformerLignes(lignes);
            if (!verifications.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, verifications.MessageErreur);
            }
            var retourImportUtilisateurs = import.Importer();
            if (EnumRetour.Erreur == retourImportUtilisateurs.Resultat)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImportUtilisateurs.Message);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Loads the project, splits each line on every ';' and hands the rows to
        /// ImportUtilisateurGroupeProjet for group membership.
        /// </summary>
        internal static RetourAvecErreur<EnumTypeErreur> ImportProjectGroupsUsers(string login, string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur);
            }
            var lignes = new List<List<string>>();
            var (isSource, Lignes) = FileHelper.LireLigne(cheminFichier, Encoding.Default);
            if (!isSource)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
            }
            foreach (var ligne in Lignes)
            {
                var split = ligne.Split(';');
                lignes.Add(split.ToList());
            }
            var import = new ImportUtilisateurGroupeProjet(retourProjetCharge.Retour.Item1, retourProjetCharge.Retour.Item3, retourProjetCharge.Retour.Item2.GestionUtilisateurs);
            var verifications = import.VerifierEtTransformerLignes(lignes);
            if (!verifications.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, verifications.MessageErreur);
            }
            var retourImportUtilisateurs = import.Importer();
            if (EnumRetour.Erreur == retourImportUtilisateurs.Resultat)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImportUtilisateurs.Message);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Loads the project, reads the file into ';'-split rows and passes them to
        /// ImporterLignesProjectUserAsync; a load failure keeps both the message and its detail.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ImportProjectUsers(string login, string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur, retourProjetCharge.DetailErreur);
            }
            var lignes = new List<List<string>>();
            (bool isSource, IEnumerable<string> Lignes) retourLireLignes = FileHelper.LireLigne(cheminFichier, Encoding.Default);
            if (!retourLireLignes.isSource)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.SourceIntrouvable);
            }
            foreach (var ligne in retourLireLignes.Lignes)
            {
                var split = ligne.Split(';');
                lignes.Add(split.ToList());
            }
            return ImporterLignesProjectUserAsync(retourProjetCharge.Retour.Item1, retourProjetCharge.Retour.Item2, retourProjetCharge.Retour.Item3, lignes);
        }

        /// <summary>
        /// Runs synchronously and always imports as EnumTypeImport.Ajout; shared by the file import
        /// and AjouterProjectUser. A failed Importer result keeps its Detail in the returned error.
        /// </summary>
        private static RetourAvecErreur<EnumTypeErreur> ImporterLignesProjectUserAsync(SourceProjetClient source, Projet projet, ConfigurationServeur config, List<List<string>> lignes)
        {
            var import = new ImportUtilisateurProjet(source, config, projet, EnumTypeImport.Ajout, new ServiceSerialisationCallBackBouchon());
            var verifications = import.VerifierEtTransformerLignes(lignes);
            if (!verifications.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurValidationFichier, false, verifications.MessageErreur);
            }
            var retourImportUtilisateurs = import.Importer();
            if (EnumRetour.Erreur == retourImportUtilisateurs.Resultat)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourImportUtilisateurs.Message, retourImportUtilisateurs.Detail);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Builds one row in the column order login, last name, first name, email, AD flag, active
        /// flag, then imports it like a file line.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> AjouterProjectUser(string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, string userLogin, string lastName, string firstName, string email, bool isAd, bool isActive, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur, retourProjetCharge.DetailErreur);
            }
            // bool.ToString gives "True" or "False", so the flags reach the importer as those
            // strings.
            var ligne = new List<string>() { userLogin, lastName, firstName, email, isAd.ToString(), isActive.ToString()};
            // The empty first row goes ahead of the data row, in the same two-row shape the file
            // imports receive.
            var lignes = new List<List<string>>() { new List<string>(), ligne};
            return ImporterLignesProjectUserAsync(retourProjetCharge.Retour.Item1, retourProjetCharge.Retour.Item2, retourProjetCharge.Retour.Item3, lignes);
        }

        /// <summary>
        /// Adds one licence user by building a 14-column row and importing it as Ajout with
        /// publishing on. The columns are login, last name, first name, email, password, AD,
        /// active, then the six role flags and the project-creator flag.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> AjouterLicenseUser(ConfigurationServeur serveurConfiguration, string account, string userLogin, 
            string userPassword, string lastName, string firstName, string email, bool isAd, bool isActive, 
            bool isManager, bool isViewer, bool isCenter, 
            bool isManagerRent, bool isViewerRent, bool isCenterRent, 
            bool isProjectCreator)
        {
            var retourLireCompte = InitialiserGestionCompte(serveurConfiguration, account);
            if (!retourLireCompte.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(retourLireCompte.Retour.Item2, false, retourLireCompte.MessageErreur);
            }
            var compte = retourLireCompte.Retour.Item1;
            // An empty password is stored as ""; otherwise it goes through MyDES.Crypter with the
            // last name as second argument.
            var ligne = new List<string>() { userLogin, lastName, firstName, email, StringHelper.IsStringNullOrEmpty(userPassword) ? "" : MyDES.Crypter(userPassword, lastName), isAd.ToString(), isActive.ToString(), 
                isManager.ToString(), isViewer.ToString(), isCenter.ToString(), 
                isManagerRent.ToString(), isViewerRent.ToString(), isCenterRent.ToString(), 
                isProjectCreator.ToString() };
            var lignes = new List<List<string>>() { new List<string>(), ligne };
            return ImporterLignesLicenceUser(serveurConfiguration, compte, lignes, EnumTypeImport.Ajout, true);
        }

        /// <summary>
        /// Same row layout as AjouterLicenseUser, imported as Modification: each flag given as null
        /// is written as a null cell rather than "True" or "False".
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ModifierLicenseUser(ConfigurationServeur serveurConfiguration, string account, string userLogin, 
            string userPassword, string lastName, string firstName, string email, bool? isAd, bool? isActive,
            bool? isManager, bool? isViewer, bool? isCenter,
            bool? isManagerRent, bool? isViewerRent, bool? isCenterRent,
            bool? isProjectCreator)
        {
            var retourLireCompte = InitialiserGestionCompte(serveurConfiguration, account);
            if (!retourLireCompte.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(retourLireCompte.Retour.Item2, false, retourLireCompte.MessageErreur);
            }
            var compte = retourLireCompte.Retour.Item1;
            var ligne = new List<string>() { userLogin, lastName, firstName, email, StringHelper.IsStringNullOrEmpty(userPassword) ? "" : MyDES.Crypter(userPassword, lastName), isAd.HasValue ? isAd.ToString() : null, isActive.HasValue ? isActive.ToString() : null,
                isManager.HasValue ? isManager.ToString() : null, isViewer.HasValue ? isViewer.ToString() : null, isCenter.HasValue ? isCenter.ToString() : null,
                isManagerRent.HasValue ? isManagerRent.ToString() : null, isViewerRent.HasValue ? isViewerRent.ToString() : null, isCenterRent.HasValue ? isCenterRent.ToString() : null,
                isProjectCreator.HasValue ? isProjectCreator.ToString() : null };
            var lignes = new List<List<string>>() { new List<string>(), ligne };
            return ImporterLignesLicenceUser(serveurConfiguration, compte, lignes, EnumTypeImport.Modification, true);
        }

        /// <summary>
        /// Removes one licence user from the account loaded by InitialiserGestionCompte. The login
        /// must match exactly, and a user who still holds a licence is refused before any deletion
        /// call.
        /// </summary>
        public static async Task<RetourAvecErreur<EnumTypeErreur>> SupprimerLicenseUser(ConfigurationServeur serveurConfiguration, string account, string userLogin)
        {
            var retourLireCompte = InitialiserGestionCompte(serveurConfiguration, account);
            if (!retourLireCompte.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(retourLireCompte.Retour.Item2, false, retourLireCompte.MessageErreur);
            }
            var compte = retourLireCompte.Retour.Item1;

            using (var serviceSerialisation = new ServiceSerialisationClient(serveurConfiguration.Serveur, serveurConfiguration.Port, serveurConfiguration.IsSSL, new ServiceSerialisationCallBackBouchon()))
            {
                var resultInit = serviceSerialisation.Initialiser(EnumProduit.TelbeZa, true);
                if (!resultInit.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultInit.MessageErreur);
                }

                // The lookup runs on the account already read, so no extra server query is made;
                // no match gives AucunUserLicence.
                var user = compte.Utilisateurs.FirstOrDefault(u => u.Login == userLogin);
                if (user == null)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.AucunUserLicence);
                }
                if(user.HasLicence)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.UtilisateurAvecLicenceNonSupprimable, false, Traduction.rs_SuppressionUtilisateurAucuneLicence);
                }
                // The user is wrapped as a one-element sequence for SupprimerUtilisateursAsync.
                var retour = await serviceSerialisation.SupprimerUtilisateursAsync(user.ToEnumerable());
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue);
                }
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Exports every user of the loaded project as CSV with
        /// StructureUtilisateurProjet.Singleton; it is async only so that the file stream can be
        /// released with await using.
        /// </summary>
        internal static async Task<RetourAvecErreur> ExportProjectUsers(string login, string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return retourProjetCharge.ToRetourAvecErreur();
            }
            var data = retourProjetCharge.Retour.Item2.GestionUtilisateurs.Utilisateurs;
            var export = new ExportCsv<StructureUtilisateurProjet, Utilisateur>(StructureUtilisateurProjet.Singleton, data);
            try
            {
                // Opening the file sits inside the try, so a path that cannot be opened and a
                // failure while writing both come back as a result carrying the exception message.
                var stream = FileHelper.OuvrirFichierPourEnregistrer(cheminFichier);
                await using (stream)
                {
                    export.Exporter(stream);
                }
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(false, e.Message);
            }
            return RetourAvecErreur.OperationReussie;
        }

        public static async Task<RetourAvecErreur> ExportProjectAttributesUsersAsync(string login, string motDePasseCrypted, string cheminFichier, 
            string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypted, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return retourProjetCharge.ToRetourAvecErreur();
            }
            // Every project attribute is passed to the export except one named LOGIN, compared in
            // any letter case under the current culture.
            var attributs = retourProjetCharge.Retour.Item2.Attributs.Where(a => !a.Nom.Equals("LOGIN", StringComparison.CurrentCultureIgnoreCase)).ToList();
            var utilisteurs = retourProjetCharge.Retour.Item2.GestionUtilisateurs.Utilisateurs.ToList();
            var export = new ExportCsv<StructureAttributProjet, Utilisateur>(new StructureAttributProjet(attributs), utilisteurs);
            try
            {
                var stream = FileHelper.OuvrirFichierPourEnregistrer(cheminFichier);
                await using (stream)
                {
                    export.Exporter(stream);
                }
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(false, e.Message);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Exports group attributes for every group except the one named Base, with the same LOGIN
        /// attribute exclusion and file handling as the user attribute export.
        /// </summary>
        public static async Task<RetourAvecErreur> ExportProjectAttributesGroupsAsync(string login, string motDePasseCrypted, string cheminFichier, 
            string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypted, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return retourProjetCharge.ToRetourAvecErreur();
            }
            var attributs = retourProjetCharge.Retour.Item2.Attributs.Where(a => !a.Nom.Equals("LOGIN", StringComparison.CurrentCultureIgnoreCase)).ToList();
            // Base is excluded with an ordinal, case-insensitive comparison, so BASE and base are
            // left out too.
            var groupes = retourProjetCharge.Retour.Item2.GestionUtilisateurs.Groupes.Where(g => !string.Equals(g.Nom, "Base", StringComparison.OrdinalIgnoreCase)).ToList();
            var export = new ExportCsv<StructureAttributGroupeProjet, UtilisateurGroupe>(new StructureAttributGroupeProjet(attributs), groupes);
            try
            {
                var stream = FileHelper.OuvrirFichierPourEnregistrer(cheminFichier);
                await using (stream)
                {
                    export.Exporter(stream);
                }
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(false, e.Message);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Exports group membership as one CSV row per user and group pair through
        /// StructureGroupeProjet.Singleton.
        /// </summary>
        public static async Task<RetourAvecErreur> ExportProjectGroupsUsers(string login, string motDePasseCrypte, string cheminFichier, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return retourProjetCharge.ToRetourAvecErreur();
            }

            //Une ligne par utilisateur.
            var valeurs = retourProjetCharge.Retour.Item2.GestionUtilisateurs.Groupes.Where(g => g.Utilisateurs.Count > 0).ToList().SelectMany(g => g.Utilisateurs, (g, u) => (user : u, g)).ToList();
            // A user in several groups appears once per group; groups A with u1 and u2 plus B with
            // u1 give three rows, and empty groups give none.
            var export = new ExportCsv<StructureGroupeProjet, (Utilisateur, UtilisateurGroupe)>(StructureGroupeProjet.Singleton, valeurs);
            try
            {
                var stream = FileHelper.OuvrirFichierPourEnregistrer(cheminFichier);
                await using (stream)
                {
                    export.Exporter(stream);
                }
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(false, e.Message);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Picks the source through GetSourceProjetClient, fills missing names, authenticates
        /// against the account, builds the project and loads its complete user management. Returns
        /// the source, the project and the server configuration. Callers save through the returned
        /// source's persistence.
        /// </summary>
        private static RetourAvecErreur<(SourceProjetClient, Projet, ConfigurationServeur)> GetProjetCharge(string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourSourceClient = GetSourceProjetClient(nomServeur, nomCompte, nomProjet, manager);
            if (!retourSourceClient.IsOperationReussie)
            {
                return new RetourAvecErreur<(SourceProjetClient, Projet, ConfigurationServeur)>(null, false, retourSourceClient.MessageErreur);
            }
            var conf = retourSourceClient.Retour.Configuration;
            // Empty project and account names fall back to those of the selected source, so the
            // authentication below always carries names.
            if (string.IsNullOrEmpty(nomProjet))
            {
                nomProjet = retourSourceClient.Retour.Nom;
            }
            if (string.IsNullOrEmpty(nomCompte))
            {
                nomCompte = retourSourceClient.Retour.Serveur.Compte.Nom;
            }
            using (var serviceAuth = new ServiceAuthentificationClient(conf, EnumProduit.TelbeZa))
            {
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<(SourceProjetClient, Projet, ConfigurationServeur)>(null, false, retourAppConfig.Message);
                }
                var compteDemande = serviceAuth.GetInfoCompteByName(nomCompte);
                if (!compteDemande.IsOperationReussie)
                {
                    return compteDemande.ToRetour<(SourceProjetClient, Projet, ConfigurationServeur)>();
                }
                //Sauvegarde des information du compte pour ne pas resolliciter le serveur
                retourSourceClient.Retour.PersistanceProjet.InfoCompte.Copy(compteDemande.Retour, CopyArgs.Defaut);

                // Empty credentials fall back to the login and encrypted password stored in the
                // server configuration.
                if (string.IsNullOrEmpty(login))
                {
                    login = conf.Login;//On laisse le cas ou on appele directement le service de serialisation alors le Login du ConfigurationServeur est lui aussi à null
                }
                if (string.IsNullOrEmpty(motDePasseCrypte))
                {
                    motDePasseCrypte = conf.PasswordCrypted;
                }
                // The token carries the project name and login; authentication must succeed before
                // the project is created from the source.
                var retourA = serviceAuth.Authentifier(compteDemande.Retour.Nom, login, motDePasseCrypte, false, new Jeton(nomProjet, login, EnumProduit.TelbeZa), true, false, true, false, false);
                if (!retourA.IsOperationReussie)
                {
                    return retourA.ToRetour<(SourceProjetClient, Projet, ConfigurationServeur)>();
                }
                var retourProjet = retourSourceClient.Retour.CreerProjet();
                if (!retourProjet.IsOperationReussie)
                {
                    return retourProjet.ToRetour<(SourceProjetClient, Projet, ConfigurationServeur)>();
                }

                // The full user management is loaded into the new project, which is what the
                // import and export methods read and change.
                var retourUsers = retourSourceClient.Retour.PersistanceProjet.ChargerGestionUtilisateursComplete(retourProjet.Retour.GestionUtilisateurs);
                if (!retourUsers.IsOperationReussie)
                {
                    return new RetourAvecErreur<(SourceProjetClient, Projet, ConfigurationServeur)>(null, false, retourUsers.MessageErreur);
                }
                return (retourSourceClient.Retour, retourProjet.Retour, conf);
            }
        }

        /// <summary>
        /// Chooses a configured server and project source. A single configured server is taken
        /// whatever names are given; otherwise servers are filtered by address, then by account
        /// name when one is given. The same rule applies to sources, so with one source a given
        /// project name is not checked.
        /// </summary>
        private static RetourAvecErreur<SourceProjetClient> GetSourceProjetClient(string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            ServeurProjet serveur;
            SourceProjetClient projet;

            if (manager.ServeursProjets.Count == 1)
            {
                serveur = manager.ServeursProjets.First();
            }
            else
            {
                // Candidates are matched on the server address in ConfigurationServeur.Serveur;
                // with no account name the first candidate is used.
                var serveurs = manager.ServeursProjets.EnumererByNom(nomServeur, s => s.ConfigurationServeur.Serveur);
                if (string.IsNullOrEmpty(nomCompte))
                {
                    serveur = serveurs.FirstOrDefault();
                }
                else
                {
                    serveur = serveurs.GetByNomOrDefault(nomCompte, s => s.Compte.Nom);
                }
                if (serveur == null)
                {
                    return new RetourAvecErreur<SourceProjetClient>(null, false, Traduction.rs_AucunServeurParametreAvecNomEtOuCompteDemandes);
                }
            }

            if (serveur.Sources.Count == 1)
            {
                projet = serveur.Sources.First();
            }
            else
            {
                projet = serveur.Sources.GetByNomOrDefault(nomProjet);
                if (projet == null)
                {
                    return new RetourAvecErreur<SourceProjetClient>(null, false, string.Format(Traduction.rs_AucunServeurProjetParametedOuProjetACeNom, nomProjet));
                }
            }
            return projet;
        }

        /// <summary>
        /// Exports the account's licence users to CSV after the same account resolution as
        /// ImportLicenseGroup. When isExporterMotsDePasse is set, passwords are included through
        /// the structure's IsExportDesMotsDePasse flag.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ExportLicenseUser(ConfigurationServeur serveurConfiguration, string account, string cheminFichier, bool isExporterMotsDePasse)
        {
            using (var serviceAuth = new ServiceAuthentificationClient(serveurConfiguration, EnumProduit.TelbeZa))
            {
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourAppConfig.Message);
                }
                if (string.IsNullOrEmpty(account))
                {
                    var retourNomCompte = serviceAuth.GetNomCompte();
                    if (retourNomCompte.IsOperationReussie)
                    {
                        account = retourNomCompte.Retour;
                    }
                    else
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourNomCompte.MessageErreur);
                    }
                }

                var compteInformations = serviceAuth.GetInfoCompteByName(account);
                if (!compteInformations.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, compteInformations.MessageErreur);
                }

                var retourCompteSysteme = GetCompteSysteme(serveurConfiguration, compteInformations.Retour);
                if (!retourCompteSysteme.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(retourCompteSysteme.Retour.erreur, false, retourCompteSysteme.MessageErreur);
                }

                var structusers = StructureUtilisateurLicence.Singleton;
                // The flag is set on the object returned by StructureUtilisateurLicence.Singleton
                // before the export is built, and nothing here resets it afterwards.
                structusers.IsExportDesMotsDePasse = isExporterMotsDePasse;
                var export = new ExportCsv<StructureUtilisateurLicence, UtilisateurSysteme>(structusers, retourCompteSysteme.Retour.compte.Utilisateurs);
                try
                {
                    using (var stream = MyFile.Data.Helper.FileHelper.OuvrirFichierPourEnregistrer(cheminFichier))
                    {
                        export.Exporter(stream);
                        // Returning inside the using block still disposes the stream before the
                        // result reaches the caller.
                        return EnumTypeErreur.Succes;
                    }
                }
                catch (Exception e)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, e.Message);
                }
            }
        }

        /// <summary>
        /// Exports licence groups to CSV after the usual account resolution, keeping only some of
        /// the account's groups.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ExportLicenseGroup(ConfigurationServeur serveurConfiguration, string account, string cheminFichier)
        {
            using (var serviceAuth = new ServiceAuthentificationClient(serveurConfiguration, EnumProduit.TelbeZa))
            {
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourAppConfig.Message);
                }
                if (string.IsNullOrEmpty(account))
                {
                    var retourNomCompte = serviceAuth.GetNomCompte();
                    if (retourNomCompte.IsOperationReussie)
                    {
                        account = retourNomCompte.Retour;
                    }
                    else
                    {
                        return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourNomCompte.MessageErreur);
                    }
                }

                var compteInformations = serviceAuth.GetInfoCompteByName(account);
                if (!compteInformations.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, compteInformations.MessageErreur);
                }

                var retourCompteSysteme = GetCompteSysteme(serveurConfiguration, compteInformations.Retour);
                if (!retourCompteSysteme.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(retourCompteSysteme.Retour.erreur, false, retourCompteSysteme.MessageErreur);
                }

                var structusers = StructureGroupeLicence.Singleton;
                // A group is kept when it is AD and has at least one category that is not Inside
                // and whose type is Developpeur, DeveloppeurLocation or Utilisateur; an AD group
                // whose only categories are Inside is left out.
                var groupes = retourCompteSysteme.Retour.compte.Groupes.Where(g => g.IsAD && g.Categories.Any(c => c.Categorie.Inside == EnumInside.Non &&
                (c.Categorie.Type == EnumLicence.Developpeur || c.Categorie.Type == EnumLicence.DeveloppeurLocation || c.Categorie.Type == EnumLicence.Utilisateur)))
                    .ToList();
                var export = new ExportCsv<StructureGroupeLicence, GroupeSysteme>(structusers, groupes);                               
                try
                {
                    using (var stream = MyFile.Data.Helper.FileHelper.OuvrirFichierPourEnregistrer(cheminFichier))
                    {
                        export.Exporter(stream);
                        return EnumTypeErreur.Succes;
                    }
                }
                catch (Exception e)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, e.Message);
                }
            }
        }

        /// <summary>
        /// Registers a project server in the manager, or replaces it, and saves the server list.
        /// With isMajProjets, the server's projects are fetched first; a failed fetch returns
        /// before anything is saved.
        /// </summary>
        public static RetourAvecErreur AjouterServeurDeProjet(ManagerProjetClient managerProjet, ConfigurationServeur serveurConfiguration, bool isMajProjets, string nomCompte)
        {
            using (var serviceAuth = new ServiceAuthentificationClient(serveurConfiguration, EnumProduit.TelbeZa))
            {
                var retourAppConfig = serviceAuth.Initialiser(true);
                if (retourAppConfig.Resultat == EnumRetour.Erreur)
                {
                    return new RetourAvecErreur(null, false, retourAppConfig.Message);
                }
                if (string.IsNullOrWhiteSpace(nomCompte))
                {
                    var retourNomCompte = serviceAuth.GetNomCompte();
                    if (!retourNomCompte.IsOperationReussie)
                    {
                        return new RetourAvecErreur(false, retourNomCompte.MessageErreur, retourNomCompte.DetailErreur);
                    }
                    nomCompte = retourNomCompte.Retour;
                }

                var compteInformations = serviceAuth.GetInfoCompteByName(nomCompte);
                if (compteInformations.IsOperationReussie)
                {
                    var serveurClient = new ServeurProjet(serveurConfiguration, compteInformations.Retour);
                    // Without a refresh the new server entry is stored as constructed.
                    var retourSource = RetourAvecErreur.OperationReussie;
                    if (isMajProjets)
                    {
                        retourSource = RafraichissementDeLaListeDesProjets(serviceAuth, serveurConfiguration, serveurClient);
                    }

                    if (retourSource.IsOperationReussie)
                    {
                        // Servers are matched on address and login only, so the same address and
                        // login with another port replaces the existing entry.
                        var index = managerProjet.ServeursProjets.IndexOf(s => s.ConfigurationServeur.Serveur == serveurConfiguration.Serveur && s.ConfigurationServeur.Login == serveurConfiguration.Login);
                        //Si le serveur est déjà configuré on le remplace sinon on l'ajoute
                        if (index == -1)
                        {
                            managerProjet.ServeursProjets.Add(serveurClient);
                        }
                        else
                        {
                            //Si on change le port on averti car le chargement de projet va planter et il faut aller changer le fichier de config coté serveur pour modif les ports du serveur Identity
                            if (managerProjet.ServeursProjets[index].ConfigurationServeur.Port != serveurClient.ConfigurationServeur.Port)
                            {
                                Console.WriteLine(Traduction.rs_ModifPortNecessiteChangementFichiersConfiguration);
                            }
                            // The replacement is the new ServeurProjet object, so the previous
                            // entry, with its sources, is dropped.
                            managerProjet.ServeursProjets[index] = serveurClient;
                        }
                        // The result of EnregistrerServeursProjets is returned as is, so a save
                        // failure is reported even though the in-memory list has already changed.
                        return managerProjet.EnregistrerServeursProjets();
                    }
                    else
                    {
                        return retourSource;
                    }
                }
                return compteInformations.ToRetourAvecErreur();
            }
        }

        /// <summary>
        /// Loads the project, then asks its persistence to refresh connection tokens and returns
        /// one result per item it reports; a load failure gives a one-element list.
        /// </summary>
        public static async Task<List<RetourAvecErreur>> RefreshConnectionsTokens (string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new List<RetourAvecErreur>()
                {
                    retourProjetCharge.ToRetourAvecErreur()
                };
            }
            var (sourceClientCharge, projet, _) = retourProjetCharge.Retour;
            // This path needs a PersistanceMySystemClientLectureEcriture, unlike
            // ImportProjetLicenceUtilisateurs, which casts to
            // PersistanceMySystemClientProgramation.
            return await ((PersistanceMySystemClientLectureEcriture)sourceClientCharge.PersistanceProjet.GetPersistance())
                .ActualiserTokensConnexions(projet.Nom);
        }

        /// <summary>
        /// Loads the project and returns the persistence's obsolescence check for that project
        /// name, with the same persistence type requirement as RefreshConnectionsTokens.
        /// </summary>
        public static RetourAvecErreur VerifyObsolescence(string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, ManagerProjetClient manager)
        {
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return retourProjetCharge.ToRetourAvecErreur();
            }
            var (sourceClientCharge, projet, _) = retourProjetCharge.Retour;

            return ((PersistanceMySystemClientLectureEcriture)sourceClientCharge.PersistanceProjet.GetPersistance()).VerifierObsolescenceElements(projet.Nom);
        }

        /// <summary>
        /// Creates an account on the server from a licence key. The order is: initialise, check the
        /// admin password, read the licence info, reject a key already used by an account, require
        /// an edition, verify the identity provider, add the account. The new account is then
        /// recorded in the manager and the account list is saved.
        /// </summary>
        public static async Task<RetourAvecErreur<EnumTypeErreur>> CreerCompte(ConfigurationServeur serveurConfiguration, ManagerProjetAdministrator manager, string licenceKey, IConfigurationIdentityProvider configurationIdentityProvider, bool isAdAutoSynchro)
        {
            var serial = new ServiceSerialisationClient(serveurConfiguration.Serveur, serveurConfiguration.Port, serveurConfiguration.IsSSL, new ServiceSerialisationCallBackBouchon());
            using (serial)
            {
                var resultInit = serial.Initialiser(EnumProduit.TelbeZa, true);
                if (!resultInit.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultInit.MessageErreur);
                }

                var resultAdmin = serial.IsMotDePasseAdminSystemValide(serveurConfiguration.PasswordCrypted);
                if (!resultAdmin.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultAdmin.MessageErreur);
                }
                // A call that works but reports a wrong password gives ErreurAuthentification
                // rather than ErreurImprevue.
                if (!resultAdmin.Retour)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurAuthentification, false, Traduction.rs_LoginMdpIncorrect);
                }
                var resultAccountInfo = serial.GetLicenceInfo(licenceKey);
                // TryGetRetour fails when the key yields no licence info, which maps to
                // AucunCompteAssocieACleLicence.
                if (!resultAccountInfo.TryGetRetour(out var sortie))
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.AucunCompteAssocieACleLicence, false, resultAccountInfo.MessageErreur);
                }
                var resultGetCompte = serial.GetComptes();
                // Every account on the server is compared by exact licence key; a match stops
                // creation with CompteDejaPresentSurServeur.
                if (resultGetCompte.Retour.Any(c => c.CleLicence == licenceKey))
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.CompteDejaPresentSurServeur, false, Traduction.rs_UnCompteAvecLaMemeCleLicenceExisteDeja);
                }
                var nomCompte = sortie.NomCompte;
                EnumEditionProduit edition;
                if (sortie.Edition.HasValue)
                {
                    // The licence's numeric edition is cast directly to EnumEditionProduit.
                    edition = (EnumEditionProduit)sortie.Edition.Value;
                }
                else
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, string.Format(Traduction.rs_Edition0LicenceNonRetrouve, sortie.Edition));
                }

                // The identity provider is checked before the account is added, so a failing
                // directory connection prevents creation.
                var retourVerifIdentityProvider = VerifierIdentityProvider(serveurConfiguration, configurationIdentityProvider);
                if (!retourVerifIdentityProvider.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourVerifIdentityProvider.MessageErreur);
                }
                var resultAjoutCompte = await serial.AjouterCompteAsync(licenceKey, nomCompte, edition, configurationIdentityProvider, isAdAutoSynchro);
                if (!resultAjoutCompte.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultAjoutCompte.MessageErreur);
                }

                // ReferenceEquals matches only the same ConfigurationServeur instance; an equal
                // but separate configuration gets a new ServeurCompte entry.
                var serveurComptes = manager.ServeurComptes.FirstOrDefault(s => ReferenceEquals(s.ConfigurationServeur, serveurConfiguration));
                if(serveurComptes == null)
                {
                    serveurComptes = new ServeurCompte(serveurConfiguration);
                    manager.ServeurComptes.Add(serveurComptes);
                }
                // The account returned by AjouterCompteAsync is appended to the entry's
                // ComptePresentation list.
                serveurComptes.ComptePresentation.Add(resultAjoutCompte.Retour);
                // The whole list is saved, since saving replaces the stored file.
                var retourEnregistrer = manager.EnregistrerServeursComptes(manager.ServeurComptes);
                if (!retourEnregistrer.IsOperationReussie)
                {
                    return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourEnregistrer.MessageErreur);
                }
                return EnumTypeErreur.Succes;
            }
        }

        /// <summary>
        /// Checks an identity provider configuration by its runtime type. AD and Azure AD
        /// configurations must pass IsValide and then a live TesterConnexion; the none type always
        /// passes; any other type is reported as unsupported.
        /// </summary>
        private static RetourAvecErreur VerifierIdentityProvider(IReadOnlyConfigurationServeur configurationServeur, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            switch (configurationIdentityProvider)
            {
                case ConfigurationIdPActiveDirectory:
                case ConfigurationAzureActiveDirectory:
                    {
                        if (!configurationIdentityProvider.IsValide())
                        {
                            return new RetourAvecErreur(false, Traduction.rs_ServeurAdNonRenseigne);
                        }
                        using (var identityProvider = new ServiceIdentityProviderClient(configurationServeur, configurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon()))
                        {
                            var retourTestLdap = identityProvider.TesterConnexion();
                            return retourTestLdap;
                        }
                    }
                case ConfigurationIdentityProviderAucun:
                    {
                        return RetourAvecErreur.OperationReussie;
                    }
                default:
                    {
                        return new RetourAvecErreur(false, Traduction.rs_TypeLDAPNonSupporte);
                    }
            }
        }

        /// <summary>
        /// Creates a project for an account, with the admin given by login. The admin must exist in
        /// the account, compared by exact login, and the name must pass VerifierNom. Creer receives
        /// the trimmed name and an InfoUserLicenceDTO copied from the admin user.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> CreerProjet(ConfigurationServeur configServeur, ServeurProjet serveurProjet, string account, string loginAdmin, string nomProjet)
        {
            var retourLireCompte = InitialiserGestionCompte(configServeur, account);
            if (!retourLireCompte.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(retourLireCompte.Retour.Item2, false, retourLireCompte.MessageErreur);
            }
            var compte = retourLireCompte.Retour.Item1;
            var userAdmin = compte.Utilisateurs.FirstOrDefault(u => u.Login == loginAdmin);
            if (userAdmin == null)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurAuthentification, false, string.Format(Traduction.rs_UtilisateurXExistePasPourCompteY, loginAdmin, compte.Nom));
            }
            // The name is checked as given, while Creer below receives it trimmed.
            var retourVerifNom = CreerProjetHelper.VerifierNom(nomProjet);
            if (!retourVerifNom.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourVerifNom.MessageErreur);
            }
            var utilisateurDTO = new InfoUserLicenceDTO(userAdmin.Id, userAdmin.Nom, userAdmin.Prenom, userAdmin.IsCreationProjet, userAdmin.IsAD, userAdmin.Sid, userAdmin.Login, userAdmin.Email, userAdmin.IsActif, userAdmin.IsLocked);
            var retourCreation = MyData.BI.Helper.CreerProjetHelper.Creer(configServeur, EnumProduit.TelbeZa, null, nomProjet.Trim(), compte.Id, utilisateurDTO);
            if (!retourCreation.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurCreationProjet, false, retourCreation.MessageErreur);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Adds a MySQL database to the project's data-warehouse connection, tests it, and saves
        /// the project item. Any type other than MySQL is rejected before the project is loaded.
        /// </summary>
        public static async Task<RetourAvecErreur<EnumTypeErreur>> ConfigurerDatawarehouse(string login, string motDePasseCrypte, string nomServeur, string nomCompte, string nomProjet, string typeConnexion, string serveur, string port, string nomBdd, string userId, string motDePasseBddCrypte, string charset, ManagerProjetClient manager)
        {
            if(StringHelper.IsStringNullOrEmpty(typeConnexion))
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, Traduction.rs_UnTypeDeConnexionDoitEtreSpecifie);
            }

            // Parsing trims and ignores case, so " mysql " is accepted, while an unknown or
            // non-MySQL value returns the unsupported-type message.
            if (!Enum.TryParse(typeConnexion.Trim(), true, out EnumConnexion typeBdd) || typeBdd != EnumConnexion.MySQL)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, string.Format(Traduction.rs_TypeBddNonGereEnLigneDeCmd, typeConnexion));
            }
            var retourProjetCharge = GetProjetCharge(login, motDePasseCrypte, nomServeur, nomCompte, nomProjet, manager);
            if (!retourProjetCharge.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourProjetCharge.MessageErreur, retourProjetCharge.DetailErreur);
            }
            var (source, projet, _) = retourProjetCharge.Retour;
            // The data-warehouse connection is changed in place: its type is forced to MySQL and
            // it is marked modified and loaded before the test.
            var connexion = projet.GetDatawarehouse();
            connexion.ConnexionType = EnumConnexion.MySQL;
            connexion.IsModified = true;
            connexion.IsCharged = true;
            // A new database entry named after the connection is appended to its BaseDeDonnees
            // list.
            var bdd = new BaseDeDonnee(connexion.Nom, connexion.ConnexionType);
            // Defaults: the local host name from Dns.GetHostName when no server is given, port
            // 3306, charset utf8.
            if(StringHelper.IsStringNullOrEmpty(serveur))
            {
                serveur = Dns.GetHostName(); ;
            }
            if(StringHelper.IsStringNullOrEmpty(port))
            {
                port = "3306";
            }
            if(StringHelper.IsStringNullOrEmpty(charset))
            {
                charset = "utf8";
            }
            bdd.Parametre.Add("Server", serveur.Trim());
            bdd.Parametre.Add("Port", port.Trim());
            bdd.Parametre.Add("Database", nomBdd.Trim());
            bdd.Parametre.Add("User Id", userId.Trim());
            // The password is stored exactly as received, neither trimmed nor transformed here.
            bdd.Parametre.Add("Password", motDePasseBddCrypte);
            bdd.Parametre.Add("Charset", charset.Trim());

            connexion.BaseDeDonnees.Add(bdd);
            // The default SQL syntax entries for the connection type are added one by one to
            // SyntaxeSQL.
            foreach (var syntaxe in ParametreParDefautConnexionBdd.GetSyntaxeParDefaut(connexion.ConnexionType))
            {
                connexion.SyntaxeSQL.Add(syntaxe.Key, syntaxe.Value);
            }

                // The connection is tested through the server with the connection's timeout; a
                // failure returns a generic message and nothing is saved.
                var retourTest = await new RequeteurClientSQL(source.Configuration, null)
                    .TesterConnexion(new MyDatabase.Interface.Struct.ParametresConnexion(connexion.ConnexionType, connexion.TimeOut), bdd);
            if (!retourTest.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, Traduction.rs_ConnexionBDDImpossible);
            }
            // Saving uses AjoutSiNonPresent on the project item and needs a
            // PersistanceMySystemClientLectureEcriture.
            var retourEnregistrer = ((PersistanceMySystemClientLectureEcriture)source.PersistanceProjet.GetPersistance())
                .EnregistrerItemProjet(projet, false, false, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.AjoutSiNonPresent);
            if (!retourEnregistrer.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, retourEnregistrer.MessageErreur);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Starts the local service named by Editeur.NomServiceServer. The process must run in the
        /// Windows Administrator role, otherwise it returns an error without trying.
        /// ServiceController.Start sends the start request and returns without waiting for the
        /// service to reach Running.
        /// </summary>
        public static RetourAvecErreur DemarrerService()
        {
            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                return new RetourAvecErreur(false, Traduction.rs_DroitElevationAdminNecessaireExecuterCommande);
            }

            try
            {
                var service = new ServiceController(Editeur.NomServiceServer);
                service.Start();
            }
            catch (Exception e)
            {
                // Exceptions from ServiceController, such as an unknown service name, are wrapped
                // into the returned result.
                return new RetourAvecErreur(e);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Returns an initialised serialisation client on success; the caller owns it and must
        /// dispose it.
        /// </summary>
        public static RetourAvecErreur<ServiceSerialisationClient> InitialiserServiceSerialisationClient(ConfigurationServeur configServeur)
        {
            var service = new ServiceSerialisationClient(configServeur.Serveur, configServeur.Port, configServeur.IsSSL, new ServiceSerialisationCallBackBouchon());
            var resultInit = service.Initialiser(EnumProduit.TelbeZa, true);
            if (!resultInit.IsOperationReussie)
            {
                return resultInit.ToRetour<ServiceSerialisationClient>();
            }
            return service;
        }

        /// <summary>
        /// Three outcomes: a failed call gives ErreurImprevue, a rejected password gives
        /// ErreurAuthentification, and an accepted one gives Succes.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ValiderMotDePasseAdminSysteme(ServiceSerialisationClient serial, string motDePasseCrypte)
        {
            var resultAdmin = serial.IsMotDePasseAdminSystemValide(motDePasseCrypte);
            if (!resultAdmin.IsOperationReussie)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurImprevue, false, resultAdmin.MessageErreur);
            }
            if (!resultAdmin.Retour)
            {
                return new RetourAvecErreur<EnumTypeErreur>(EnumTypeErreur.ErreurAuthentification, false, Traduction.rs_LoginMdpIncorrect);
            }
            return EnumTypeErreur.Succes;
        }

        /// <summary>
        /// Exceptions during creation or Initialiser are logged through Journal and returned as the
        /// error result; on success the caller owns the client.
        /// </summary>
        public static RetourAvecErreur<ServiceConsoleClient> InitialiserServiceConsoleClient(ConfigurationServeur configServeur)
        {
            try
            {
                var serviceConsoleClient = new ServiceConsoleClient(configServeur, new ServiceConsoleCallbackBouchon());
                serviceConsoleClient.Initialiser();
                return serviceConsoleClient;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<ServiceConsoleClient>(ex);
            }
        }

        /// <summary>
        /// Sets only the addresses that are not null, empty or whitespace, in the order center,
        /// API, authentication. An exception part way leaves the earlier addresses set and returns
        /// ErreurImprevue.
        /// </summary>
        public static RetourAvecErreur<EnumTypeErreur> ConfigurerServeursWeb(ServiceConsoleClient serviceConsoleClient, string centerUrl, string apiUrl, string authUrl)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(centerUrl))
                {
                    serviceConsoleClient.SetAdresseServeurCenter(centerUrl);
                }
                if (!string.IsNullOrWhiteSpace(apiUrl))
                {
                    serviceConsoleClient.SetAdresseServeurAPI(apiUrl);
                }
                if (!string.IsNullOrWhiteSpace(authUrl))
                {
                    serviceConsoleClient.SetAdresseServeurAuthentification(authUrl);
                }
                return EnumTypeErreur.Succes;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return EnumTypeErreur.ErreurImprevue;
            }
        }

        /// <summary>
        /// Starts the three connection tests together and blocks until all have been recorded;
        /// results are listed in the order the continuations run, not in a fixed order.
        /// </summary>
        public static IEnumerable<RetourAvecErreur> VerifierConnexionsServeursWeb(ServiceConsoleClient serviceConsoleClient)
        {
            var retoursTests = new List<RetourAvecErreur>();
            // Each antecedent is already finished when its continuation runs, so the await
            // completes at once and adds its result to the shared list.
            async Task Enregistrer(Task<RetourAvecErreur> retour) => retoursTests.Add(await retour);

            System.Threading.Tasks.Task.WaitAll(
                serviceConsoleClient.TesterServeurCenter().ContinueWith(Enregistrer),
                serviceConsoleClient.TesterServeurAPI().ContinueWith(Enregistrer),
                serviceConsoleClient.TesterServeurAuthentification().ContinueWith(Enregistrer)
                );
            return retoursTests;
        }

        /// <summary>
        /// Initialises a serialisation client, checks the configured admin password and reads the
        /// full system account by Id. The error code in the tuple lets callers tell a wrong
        /// password, ErreurAuthentification, from other failures, ErreurImprevue.
        /// </summary>
        private static RetourAvecErreur<(CompteSysteme compte, EnumTypeErreur erreur)> GetCompteSysteme(ConfigurationServeur serveurConfiguration, InfoCompte compteInformation)
        {
            using (var serial = new ServiceSerialisationClient(serveurConfiguration.Serveur, serveurConfiguration.Port, serveurConfiguration.IsSSL,
                new ServiceSerialisationCallBackBouchon()))
            {
                var resultInit = serial.Initialiser(EnumProduit.TelbeZa, true);
                if (!resultInit.IsOperationReussie)
                {
                    return new RetourAvecErreur<(CompteSysteme compte, EnumTypeErreur erreur)>((null, EnumTypeErreur.ErreurImprevue), false, resultInit.MessageErreur);
                }

                //Ne log pas car log très souvent
                var resultAdmin = serial.IsMotDePasseAdminSystemValide(serveurConfiguration.PasswordCrypted);
                if (!resultAdmin.IsOperationReussie)
                {
                    return new RetourAvecErreur<(CompteSysteme compte, EnumTypeErreur erreur)>((null, EnumTypeErreur.ErreurImprevue), false, resultAdmin.MessageErreur);
                }
                if (!resultAdmin.Retour)
                {
                    return new RetourAvecErreur<(CompteSysteme compte, EnumTypeErreur erreur)>((null, EnumTypeErreur.ErreurAuthentification), false, Traduction.rs_LoginMdpIncorrect);
                }

                // The account is read only after the password check, so a wrong password never
                // reaches this call.
                var retourGetCompteSystem = serial.GetCompteSysteme(compteInformation.Id);
                if (!retourGetCompteSystem.IsOperationReussie)
                {
                    return new RetourAvecErreur<(CompteSysteme compte, EnumTypeErreur erreur)>((null, EnumTypeErreur.ErreurImprevue), false, retourGetCompteSystem.MessageErreur);
                }
                return (retourGetCompteSystem.Retour, EnumTypeErreur.Succes);
            }
        }

        /// <summary>
        /// Authenticates with an empty project name in the token and adds one source per project in
        /// the answer to the server's Sources. Each source copies the project's role flags; a
        /// failed authentication returns its error and adds nothing.
        /// </summary>
        private static RetourAvecErreur RafraichissementDeLaListeDesProjets(ServiceAuthentificationClient serviceAuth, ConfigurationServeur serveurConfiguration, ServeurProjet serveurClient)
        {
            var jeton = new Jeton("", serveurConfiguration.Login, EnumProduit.TelbeZa);
            var retour = serviceAuth.Authentifier(serveurClient.Compte.Nom, serveurConfiguration.Login, serveurConfiguration.PasswordCrypted, false, jeton, true, true, false, false, false);
            if (retour.IsOperationReussie)
            {
                foreach (var projetTelbeZaDTO in retour.Projets)
                {
                    var source = FabriqueSourceProjet.CreerAvecNomProjet(serveurClient, projetTelbeZaDTO.Nom);
                    // The persistence file name is the project name, an underscore and a new GUID,
                    // for example Sales_ followed by a fresh GUID, so each refresh gives new names
                    // even for the same project.
                    source.NomFichierPersistance = projetTelbeZaDTO.Nom + "_" + Guid.NewGuid().ToString();
                    source.IsAdministrator = projetTelbeZaDTO.IsAdministrator;
                    source.IsBuilder = projetTelbeZaDTO.IsBuilder;
                    source.IsData = projetTelbeZaDTO.IsData;
                    source.IsCyritia = projetTelbeZaDTO.IsCyritia;
                    source.IsMessenger = projetTelbeZaDTO.IsMessenger;
                    source.IsPage = projetTelbeZaDTO.IsPage;
                    serveurClient.Sources.Add(source);
                }
                return RetourAvecErreur.OperationReussie;
            }
            return retour.ToRetourAvecErreur();
        }

        /// <summary>
        /// Overwrites name, first name, login, email, Sid and active state of a project user with
        /// the licence user's values, and sets IdUtilisateurLicence to the licence user's Id. Once
        /// that Id differs from -1, ImportProjetLicenceUtilisateurs treats the user as linked.
        /// </summary>
        internal static void MAJ(Utilisateur userDestination, UserLicenceDTO userSource)
        {
            userDestination.NomUtilisateur = userSource.Nom;
            userDestination.Prenom = userSource.Prenom;
            userDestination.Login = userSource.Login;
            userDestination.Email = userSource.Email;
            userDestination.IdUtilisateurLicence = userSource.Id;
            userDestination.Sid = userSource.Sid;
            userDestination.IsActif = userSource.IsActive;
        }
    }
}
