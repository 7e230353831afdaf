/*
 * Adds or replaces a locally stored project-server entry for the client product through a
 * "referenceServer" command. The handler reads the options and looks for one stored entry matching
 * the host, plus the account when one is given. Port, SSL flag, login, password and remember-me
 * are filled from that entry only where the command line left them unset, and built-in defaults
 * apply after that. It then asks the server for its accounts to resolve the one to use. It either
 * authenticates to rebuild the project list or copies the matched entry's projects, and saves the
 * server list. Every failure prints the error and returns 500, while success returns 0.
 */
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Compte;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Local.Client.Commands
{
    #region Classes (1 classe statique)

    /// <summary>
    /// Commande permettant d'ajouter une entrée de référence à un serveur de projets.
    /// </summary>
    internal static class ReferenceServerCommand
    {
        #region Champs privés statiques

        /// <summary>
        /// Option CLI permettant de spécifier le serveur concerné.
        /// </summary>
        private static readonly Option<string> _OptLoginServeur;

        /// <summary>
        /// Option CLI permettant de spécifier le port du serveur.
        /// </summary>
        private static readonly Option<int?> _OptLoginPort;

        /// <summary>
        /// Option CLI permettant de spécifier si la connexion est sécurisée.
        /// </summary>
        private static readonly Option<bool?> _OptLoginIsSSL;

        /// <summary>
        /// Option CLI permettant de spécifier le compte à utiliser.
        /// </summary>
        private static readonly Option<string> _OptCompte;

        /// <summary>
        /// Option CLI permettant de spécifier l'identifiant de connexion.
        /// </summary>
        private static readonly Option<string> _OptLogin;

        /// <summary>
        /// Option CLI permettant de spécifier le mot de passe de connexion.
        /// </summary>
        private static readonly Option<string> _OptLoginPassword;

        /// <summary>
        /// Option CLI indiquant s'il faut se souvenir des informations de connexion.
        /// </summary>
        private static readonly Option<bool?> _OptRemember;

        /// <summary>
        /// Option CLI permettant de forcer le rafraîchissement de la liste de projets.
        /// </summary>
        private static readonly Option<bool?> _OptRefreshProjects;

        #endregion Champs privés statiques

        #region Constructeurs de la classe

        /// <summary>
        /// Initialise les options de la commande de référencement de serveur.
        /// </summary>
        static ReferenceServerCommand()
        {
            // The host defaults to "localhost", and the handler falls back to the same value if
            // parsing still yields null.
            _OptLoginServeur = new Option<string>(
                name: "--host",
                getDefaultValue: () => "localhost",
                description: Traduction.rs_cli_NomOuAdresseServeur)
            {
                IsRequired = false
            };

            // Port, SSL, login, password, remember-me and refresh default to null rather than a
            // concrete value, so the handler can tell an option left out from one given explicitly
            // and fill only the omitted ones from the stored entry.
            _OptLoginPort = new Option<int?>(
                name: "--port",
                getDefaultValue: () => null,
                description: Traduction.rs_Port)
            {
                IsRequired = false
            };

            _OptLoginIsSSL = new Option<bool?>(
                  name: "--secure-connection",
                  getDefaultValue: () => null,
                  description: Traduction.rs_ConnexionSecuriseeSSL)
            {
                IsRequired = false
            };

            // An empty account means "not specified": the handler then takes the matched entry's
            // account name, or else requires the server to expose exactly one account.
            _OptCompte = new Option<string>(
                name: "--account",
                getDefaultValue: () => "",
                description: Traduction.rs_NomDuCompte)
            {
                IsRequired = false
            };

            _OptLogin = new Option<string>(
                name: "--login",
                getDefaultValue: () => null,
                description: Traduction.rs_Login)
            {
                IsRequired = false
            };

            _OptLoginPassword = new Option<string>(
                name: "--password",
                getDefaultValue: () => null,
                description: Traduction.rs_Password)
            {
                IsRequired = false
            };

            _OptRemember = new Option<bool?>(
                 name: "--rememberMe",
                 getDefaultValue: () => null,
                 description: Traduction.rs_SeSouvenirDeMoi)
            {
                IsRequired = false
            };

            _OptRefreshProjects = new Option<bool?>(
                 name: "--refreshProjects",
                 getDefaultValue: () => null,
                 description: Traduction.rs_AvecChargementProjet)
            {
                IsRequired = false
            };
        }

        #endregion Constructeurs de la classe

        #region Fonctions des accesseurs

        /// <summary>
        /// Enregistre la commande dans la commande parente fournie.
        /// </summary>
        /// <param name="parent">Commande parente dans laquelle ajouter la commande.</param>
        public static void Generer(Command parent)
        {
            Command _ = new Command(
                name: "referenceServer",
                description: Traduction.rs_ReferencerServeurDeProjetDansProduitClient);

            _.AddOption(_OptLoginServeur);
            _.AddOption(_OptLoginPort);
            _.AddOption(_OptLoginIsSSL);
            _.AddOption(_OptCompte);
            _.AddOption(_OptLogin);
            _.AddOption(_OptLoginPassword);
            _.AddOption(_OptRemember);
            _.AddOption(_OptRefreshProjects);

            // The int returned by Appliquer becomes the command's exit code: 0 on success, 500 on
            // any failure.
            _.SetHandler(Appliquer);
            parent.AddCommand(_);
        }

        #endregion Fonctions des accesseurs

        #region Fonctions privées statiques

        /// <summary>
        /// Exécute la commande de référencement avec les options fournies par la CLI.
        /// </summary>
        /// <param name="context">Contexte d'invocation contenant les valeurs des options.</param>
        /// <returns>Code de retour indiquant la réussite ou l'échec.</returns>
        private static Task<int> Appliquer(InvocationContext context)
        {
            String nomServeur = context.ParseResult.GetValueForOption(_OptLoginServeur) ?? "localhost";
            int? port = context.ParseResult.GetValueForOption(_OptLoginPort);
            bool? isSsl = context.ParseResult.GetValueForOption(_OptLoginIsSSL);
            String compte = context.ParseResult.GetValueForOption(_OptCompte) ?? "";
            String login = context.ParseResult.GetValueForOption(_OptLogin);
            String password = context.ParseResult.GetValueForOption(_OptLoginPassword);
            bool? rememberMe = context.ParseResult.GetValueForOption(_OptRemember);
            // Refreshing the project list is off unless the option is given as true.
            bool refreshProject = context.ParseResult.GetValueForOption(_OptRefreshProjects) ?? false;

            // The manager's ServeursProjets list is edited in memory and is written back only by
            // EnregistrerServeursProjets at the end, so every early return leaves the saved list
            // untouched.
            ManagerProjetAdministrator managerProjetServeurReference = new ManagerProjetAdministrator(true, EnumProduit.ClientTelbeZa);

            // A stored entry matches when its host is exactly equal to the requested one and, if
            // an account was given, that account equals the stored account's Id as a string or its
            // name. For example, host "srv" with no account matches every entry for "srv",
            // whichever account it uses.
            List<ServeurProjet> luListe = managerProjetServeurReference.ServeursProjets.Where(s =>
            {
                bool existe = (s.ConfigurationServeur.Serveur == nomServeur);

                if (existe)
                {
                    if (!string.IsNullOrEmpty(compte))
                    {
                        return s.Compte.Id.ToString() == compte || s.Compte.Nom == compte;
                    }

                    return true;
                }

                return false;
            }).ToList();

            ServeurProjet? luServeurProjet = null;

            // Only a single match is used. With zero or several matches nothing is inherited, and
            // the new entry is appended instead of replacing an existing one.
            if (luListe.Count == 1)
            {
                luServeurProjet = luListe.First();
            }

            if (luServeurProjet != null)
            {
                if (string.IsNullOrEmpty(compte))
                {
                    compte = luServeurProjet.Compte.Nom;
                }

                // The null-coalescing assignments keep any value given on the command line and
                // take the stored value only for options left out.
                port ??= luServeurProjet.ConfigurationServeur.Port;
                isSsl ??= luServeurProjet.ConfigurationServeur.IsSSL;

                if (login == null)
                {
                    login = luServeurProjet.ConfigurationServeur.Login;
                }

                // The stored password and remember-me flag are reused only when the resolved login
                // equals the stored one. The stored password is decrypted with the login as second
                // argument, the same pairing used when encrypting below.
                if (luServeurProjet.ConfigurationServeur.Login == login)
                {
                    if (password == null)
                    {
                        password = MyDES.DeCrypter(luServeurProjet.ConfigurationServeur.PasswordCrypted, login);
                    }

                    rememberMe ??= luServeurProjet.ConfigurationServeur.IsResterConnected;
                }
            }

            // The password is encrypted with the login as second argument, and nulls become empty
            // strings. An unset port becomes 9089, and SSL and remember-me become false. Example:
            // only "--host srv" with no stored match gives srv:9089, no SSL, an empty login and an
            // encrypted empty password.
            password = MyDES.Crypter(password ?? "", login ?? "");
            ConfigurationServeur configurationServeur = new ConfigurationServeur()
            {
                Serveur = nomServeur,
                Port = port ?? 9089,
                IsSSL = isSsl ?? false,
                Login = login ?? "",
                PasswordCrypted = password,
                IsResterConnected = rememberMe ?? false
            };

            InfoCompte? luInfoCompte = null;

            // Aller chercher le compte (le nom est renseigné, mais seul l'UUID fait référence)
            using (ServiceCompteClient serviceCompte = new ServiceCompteClient(configurationServeur))
            {
                // The account list is fetched with the new configuration, so a wrong host, port or
                // login fails here before anything is changed.
                RetourAvecErreur<List<InfoCompte>> luRetourListeComptes = serviceCompte.GetComptes();

                if (!luRetourListeComptes.TryGetRetour(out List<InfoCompte>? luListeComptes))
                {
                    Prompt.ShowRetourAvecErreur(luRetourListeComptes);
                    return Task.FromResult(500);
                }

                // With no account from the option or the matched entry, the server must expose
                // exactly one account. Zero or several accounts produce the "account required"
                // error.
                if (string.IsNullOrEmpty(compte))
                {
                    if (string.IsNullOrEmpty(compte) &&
                        luListeComptes.Count == 1)
                    {
                        luInfoCompte = luListeComptes.First();
                    }
                    else
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(
                            isOperationReussie: false,
                            message: Traduction.rs_cli_compteARenseigner));
                        return Task.FromResult(500);
                    }

                }
                else
                {
                    // An account given by name or Id is looked up the same way as in the
                    // stored-entry filter, and is reported as not found when no account matches.
                    luInfoCompte = luListeComptes.FirstOrDefault(c => c.Nom == compte || c.Id.ToString() == compte);

                    if (luInfoCompte == null)
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(
                            isOperationReussie: false,
                            message: string.Format(Traduction.rs_CompteIntrouvable0, compte)));
                        return Task.FromResult(500);
                    }
                }
            }

            // The new entry pairs the resolved configuration with the server's own account record,
            // not the raw text given on the command line.
            ServeurProjet luNouveauServeur = new ServeurProjet(configurationServeur, luInfoCompte);

            // With refresh, the authentication service is initialised first, and only a result of
            // Erreur aborts. Warnings let the refresh go on.
            if (refreshProject)
            {
                // Aller chercher les projets du compte sur le serveurConfig
                using (ServiceAuthentificationClient serviceAuth = new ServiceAuthentificationClient(configurationServeur, EnumProduit.ClientTelbeZa))
                {
                    RetourAvecErreurEtWarning luRetourwarning = serviceAuth.Initialiser(true);

                    if (luRetourwarning.Resultat == EnumRetour.Erreur)
                    {
                        Prompt.ShowRetourAvecErreur(luRetourwarning.ToRetourAvecErreur());
                        return Task.FromResult(500);
                    }

                    // The sources are added to luNouveauServeur, which starts empty, so the
                    // refreshed list fully replaces the old entry's projects.
                    RetourAvecErreur luRetourMaj = RafraichissementDeLaListeDesProjets(serviceAuth, configurationServeur, luNouveauServeur);

                    if (!luRetourMaj.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(luRetourMaj);
                        return Task.FromResult(500);
                    }
                }
            }
            else
            {
                // Recopie des projets existants
                luNouveauServeur.Sources.AddRange(luServeurProjet?.Sources ?? []);
            }

            // When a unique match exists, the new entry takes its slot at the same index, keeping
            // the list order. Otherwise it is appended. Without refresh and without a match, the
            // new entry has no sources.
            if (luServeurProjet == null)
            {
                managerProjetServeurReference.ServeursProjets.Add(luNouveauServeur);
            }
            else
            {
                int index = managerProjetServeurReference.ServeursProjets.IndexOf(luServeurProjet);
                managerProjetServeurReference.ServeursProjets[index] = luNouveauServeur;
            }

            // Saving is the only step that persists the change. A failure here is reported like
            // the other errors and returns 500.
            RetourAvecErreur luRetourEnregistrement = managerProjetServeurReference.EnregistrerServeursProjets();
            if (!luRetourEnregistrement.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(luRetourEnregistrement);
                return Task.FromResult(500);
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Rafraîchit la liste des projets disponibles pour un serveur.
        /// </summary>
        /// <param name="serviceAuth">Service d'authentification à utiliser.</param>
        /// <param name="serveurConfiguration">Configuration du serveur.</param>
        /// <param name="serveurClient">Serveur projet à mettre à jour.</param>
        /// <returns>Retour contenant le résultat de l'opération.</returns>
        private static RetourAvecErreur RafraichissementDeLaListeDesProjets(
            ServiceAuthentificationClient serviceAuth,
            ConfigurationServeur serveurConfiguration,
            ServeurProjet serveurClient)
        {
            // The token is built with an empty first value and the configured login, and is passed
            // to Authentifier with the product fixed to the client.
            Jeton jeton = new Jeton("", serveurConfiguration.Login, EnumProduit.ClientTelbeZa);
            // Authentication uses the stored account name, the login and the already encrypted
            // password. The boolean flags are passed as fixed values.
            RetourAuthentificationClient luRetourAuthentifier = serviceAuth.Authentifier(serveurClient.Compte.Nom, serveurConfiguration.Login,
                     serveurConfiguration.PasswordCrypted, false, jeton, true, true, false, false, false);

            if (luRetourAuthentifier.IsOperationReussie)
            {
                // Each project returned by authentication becomes one source created by the
                // factory from the server entry and the project name.
                foreach (MyIdentity.BI.DTO.ProjetDTO luProjet in luRetourAuthentifier.Projets)
                {
                    SourceProjetClient luSourceProjet = FabriqueSourceProjet.CreerAvecNomProjet(serveurClient, luProjet.Nom);
                    // The persistence file name appends a new GUID to the project name, so two
                    // projects or two refreshes with the same name never share a file name.
                    luSourceProjet.NomFichierPersistance = luProjet.Nom + "_" + Guid.NewGuid().ToString();
                    // The six role flags are copied one by one from the returned project onto the
                    // source.
                    luSourceProjet.IsAdministrator = luProjet.IsAdministrator;
                    luSourceProjet.IsBuilder = luProjet.IsBuilder;
                    luSourceProjet.IsData = luProjet.IsData;
                    luSourceProjet.IsCyritia = luProjet.IsCyritia;
                    luSourceProjet.IsMessenger = luProjet.IsMessenger;
                    luSourceProjet.IsPage = luProjet.IsPage;
                    serveurClient.Sources.Add(luSourceProjet);
                }

                return RetourAvecErreur.OperationReussie;
            }

            // A failed authentication is turned into the plain error result that the handler
            // displays before returning 500.
            return luRetourAuthentifier.ToRetourAvecErreur();
        }
        #endregion Fonctions privées statiques
    }

    #endregion Classes (1 classe statique)
}
