/*
 * Registers the select-project command, whose handler signs the CLI in to one project of the
 * current account. It first checks the saved server authentication, then reads the options and
 * falls back to the saved project login and password when they are omitted. Next it starts the
 * authentication service, checks that the project exists in the account's project list, and
 * authenticates on it. Only then does it write the project, login and encrypted password back to
 * the saved CLI settings. Each failing step prints its error and returns early, with 301 for
 * authentication failures and 500 for the rest.
 */
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyKernel.BI.Service.Authentification;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands
{
    /// <summary>
    /// Commande CLI 'select-project' : authentifie la CLI sur un projet du compte courant.
    /// </summary>
    internal static class SelectProjectCommand
    {
        /// <summary>
        /// Required, so the command line parser rejects a call without --name before the handler
        /// runs.
        /// </summary>
        private static readonly Option<string> _OptName = new("--name", Traduction.rs_NomDuProjet) { IsRequired = true };
        /// <summary>
        /// The default factory yields null, which lets the handler tell an omitted login apart and
        /// reuse the saved one.
        /// </summary>
        private static readonly Option<string> _OptLogin = new("--login", () => null, Traduction.rs_Login) { IsRequired = false };
        /// <summary>
        /// Null here means the handler reuses the saved PasswordProjet, which is already encrypted.
        /// </summary>
        private static readonly Option<string> _OptLoginPassword = new("--password", () => null, Traduction.rs_MotdePasse) { IsRequired = false };

        public static void Generer(Command parent)
        {
            Command cmd = new("select-project", Traduction.rs_cli_DescriptionSelectProject);
            cmd.AddOption(_OptName);
            cmd.AddOption(_OptLogin);
            cmd.AddOption(_OptLoginPassword);

            // The handler takes the whole invocation context so it can read the three options
            // itself.
            cmd.SetHandler(context => Appliquer(context));

            parent.AddCommand(cmd);
        }

        // -------------------------------
        // --- Appliquer la commande CLI
        // -------------------------------
        private static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
        {
            // Nothing else runs unless a saved authentication and a current account are found;
            // otherwise the command ends with 301.
            MyException.FW.Classe.RetourAvecErreur<(Authentification Authent, ComptePresentation CompteCourant)> result = Helper.VerifierAuthentificationServerCompte();
            if (!result.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(result);
                return Task.FromResult((int)CustomExitCode.ERREUR_AUTHENTIFICATION);
            }

            (Authentification authent, ComptePresentation compteCourant) = result.Retour;

            // --- Recupérer les paramètres d'entrées
            string projectName = context.ParseResult.GetValueForOption(_OptName) ?? "";
            // When --login is omitted, the login saved by the last successful select-project is
            // used.
            string login = context.ParseResult.GetValueForOption(_OptLogin) ?? authent.LoginProjet;
            string? loginPassword = context.ParseResult.GetValueForOption(_OptLoginPassword);
            // Only a password typed on the command line is encrypted; the saved one is used as
            // stored.
            if (loginPassword == null)
            {
                loginPassword = authent.PasswordProjet;
            }
            else
            {
                // MyDES encrypts with the login as key, giving the same form as the stored
                // PasswordProjet.
                loginPassword = MyDES.Crypter(loginPassword, login);
            }

            // --- Créer le ConfigurationServeur pour se connecter au serveur
            ConfigurationServeur cnf = Helper.CreerConfigurationServeur(authent);


            // -------------------------------
            // --- Creer la connexion service authentification
            // -------------------------------
            using ServiceAuthentificationClient serviceAuthentification = new(cnf, new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);


            // -------------------------------
            // --- INITIALISER LE SERVICE
            // -------------------------------
            MyException.FW.Classe.RetourAvecErreurEtWarning resultInitialisation = serviceAuthentification.Initialiser(true);
            // Only an Erreur result aborts; an initialisation that ends with warnings carries on.
            if (resultInitialisation.Resultat == MyException.FW.Classe.EnumRetour.Erreur)
            {
                Prompt.ShowRetourAvecErreur(resultInitialisation.ToRetourAvecErreur());
                return Task.FromResult((int)CustomExitCode.ERREUR_IMPREVUE);
            }


            // -------------------------------
            // --- Récupérer la liste des projets du compte
            // -------------------------------
            using IPersistanceLicenceSimple persistanceLicenceSimple = FabriquePersistanceLicenceSimple.Fabriquer(cnf);
            // The project list is fetched for the account id returned by the authentication check.
            MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.ProjectDTO>> resultProjects = persistanceLicenceSimple.GetProjectsByAccount(compteCourant.Id);
            if (!resultProjects.TryGetRetour(out System.Collections.Generic.List<MyIdentity.BI.DTO.ProjectDTO>? projets))
            {
                Prompt.ShowRetourAvecErreur(resultProjects);
                return Task.FromResult((int)CustomExitCode.ERREUR_IMPREVUE);
            }

            // The name match ignores case, so "Sales" finds a project named "sales"; an empty
            // project list also leads to the not-found error.
            if (projets.All(p => !string.Equals(p.Nom, projectName, StringComparison.OrdinalIgnoreCase)))
            {
                Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, string.Format(Traduction.rs_Projet0Introuvable, projectName)));
                return Task.FromResult((int)CustomExitCode.ERREUR_IMPREVUE);
            }


            // -------------------------------
            // --- S'authentifier sur le projet
            // -------------------------------
            RetourAuthentificationClient resultAuthentifier = serviceAuthentification.Authentifier(
                compteCourant.NomCompte,
                login,
                loginPassword,
                false,
                new Jeton(projectName, login, EnumProduit.TelbeZa),
                true,
                false,
                true,
                false,
                false
            );

            // An authentication refusal returns 301, unlike the other failures, which return 500.
            if (!resultAuthentifier.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(resultAuthentifier);
                return Task.FromResult((int)CustomExitCode.ERREUR_AUTHENTIFICATION);
            }


            // -------------------------------
            // --- Mettre à jour les paramètres d'encryptions
            // -------------------------------
            authent.Projet = projectName;
            // These values are changed only after a successful authentication, so a failed attempt
            // leaves the saved settings untouched; the project name is stored as typed, not in the
            // server's casing.
            authent.LoginProjet = login;
            authent.PasswordProjet = loginPassword;

            // The object is serialised in its CLI form, then converted to a dictionary group for
            // the configuration store.
            GroupePersistantBinaire groupePersistantAuth = authent.Enregistrer(EnumEnregistrerArgs.IsEnregistrerPourCli);
            MyException.FW.Classe.RetourAvecErreur resultEnregistrer = FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(groupePersistantAuth.ToGroupePersistantDico());

            // At this point authentication has succeeded, but if saving fails the next CLI call
            // still sees the previous settings.
            if (!resultEnregistrer.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(resultEnregistrer);
                return Task.FromResult((int)CustomExitCode.ERREUR_IMPREVUE);
            }

            // Exit code 0 is returned only after the settings were saved.
            Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
            return Task.FromResult((int)CustomExitCode.SUCCES);
        }
    }
}
