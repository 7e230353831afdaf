/*
 * Registers a "remove" command that deletes a license account by name on the server and then
 * clears the current account and project from the stored CLI authentication. The handler checks
 * server authentication, initialises a serialisation service client and fetches the account list
 * to find the account. It then deletes that account and saves the cleared authentication. Each
 * failing step prints its error and stops with an error code.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyIdentity.Service.Classe;
using MyAdministrator.BI.Classe;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.Commands
{
    internal static class DeleteCommand
    {
        #region Option

        /// <summary>
        /// Required name of the account to delete; it is matched against account names, not license
        /// keys.
        /// </summary>
        private static readonly Option<string> _OptName = new("--name", MyTranslation.FW.Traduction.rs_cli_NomCompteLicenceARemove) { IsRequired = true };

        #endregion

        #region Command

        /// <summary>
        /// Génère la command delete
        /// </summary>
        public static void Generer(Command parent)
        {
            Command command = new("remove", MyTranslation.FW.Traduction.rs_cli_DescriptionCommandeSupprimerCompteLicence);
            command.AddOption(_OptName);
            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        /// <summary>
        /// Execut la command delete
        /// </summary>
        private static async Task<int> Appliquer(InvocationContext context)
        {
            // Récupération des noms des options
            string nom = context.ParseResult.GetValueForOption(_OptName);

            // Détection des authentifications
            RetourAvecErreur<Authentification> retour = Helper.VerifierAuthentificationServer();
            if (retour.TryGetRetour(out Authentification? authent) == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
                // Authentication failure has its own return code; all later failures return the
                // generic code.
                return TelbeZaConstante.CodeErreur.SERVER_CHANGEONGLET_ERREUR;
            }

            // Serveur à contacter
            ConfigurationServeur configServeur = Helper.CreerConfigurationServeur(authent);
            using ServiceSerialisationClient serialisationServiceClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            RetourAvecErreur result = serialisationServiceClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
            if (result.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(result);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // On récupère la liste des comptes pour retrouver le compte à supprimer
            RetourAvecErreur<List<ComptePresentation>> resultComptes = serialisationServiceClient.GetComptes();
            if (resultComptes.TryGetRetour(out List<ComptePresentation>? comptes) == false)
            {
                Prompt.ShowRetourAvecErreur(resultComptes);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // On vérifie si le compte existe
            ComptePresentation? compte = comptes.FirstOrDefault(c => string.Equals(c.NomCompte, nom, StringComparison.OrdinalIgnoreCase));
            // Matching ignores case, and if several accounts share the name, only the first one in
            // the list returned by GetComptes is removed.
            if (compte == null)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_CompteIntrouvable0, nom)));
                return TelbeZaConstante.CodeErreur.GENERIQUE;               
            }

            // Si le compte existe on peut le supprimer dans l'authenification BD
            RetourAvecErreur resultSuppressionCompte = await serialisationServiceClient.SupprimerCompteAsync(compte);
            // The server deletion happens before the local authentication is touched, so a failure
            // here leaves the stored CLI selection unchanged.
            if (resultSuppressionCompte.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(resultSuppressionCompte);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // On détruit aussi le compte pour l'authentification CLI
            authent.Compte = "";
            // Alongside the account, the selected project and its login and password are emptied,
            // whichever account was the current one.
            authent.Projet = "";
            authent.LoginProjet = "";
            authent.PasswordProjet = "";

            // Same persistence path as account creation: binary persistent group, converted to a
            // dictionary group, saved as the CLI authentication. A failure here comes after the
            // server account is already gone.
            MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire grpPers = MyPersistance.FW.Persistance.Interface.EnregistrableHelper.Enregistrer(authent);
            RetourAvecErreur resultEnregistrement = MyKernel.BI.PersistanceConfiguration.Fabrique.FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(grpPers.ToGroupePersistantDico());
            if (resultEnregistrement.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(resultEnregistrement);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // The message uses the matched account's own name and license key, so it shows the
            // server's letter case rather than the typed one.
            Prompt.ShowInformation(string.Format(MyTranslation.FW.Traduction.rs_cli_Compte0Licence1Removed, compte.NomCompte, compte.CleLicence));

            return TelbeZaConstante.CodeErreur.SUCCES;
        }

        #endregion
    }
}
