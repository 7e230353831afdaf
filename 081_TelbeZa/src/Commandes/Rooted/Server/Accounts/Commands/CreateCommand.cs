/*
 * Registers a "create" command that adds a license account on the server and makes it the current
 * account of the stored CLI authentication. The handler checks the server authentication and opens
 * a serialisation service client. It rejects a license key that an existing account already uses,
 * asks the server for that key's account name and edition, and creates the account. It then saves
 * the updated authentication. Each failing step prints its error and returns an error code, so a
 * later step runs only once the earlier ones have succeeded.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyIdentity.Service.Classe;
using MyAdministrator.BI.Classe;
using MyIdentity.BI.Service;
using MyIdentity.BI.MyEnum;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.Commands
{
    internal static class CreateCommand
    {
        #region Option

        /// <summary>
        /// Required, so the parser rejects the command before Appliquer runs if the key is missing;
        /// the key serves both as the duplicate-check value and as the lookup key for the account
        /// details.
        /// </summary>
        private static readonly Option<string> _OptLicenceKey = new("--license-key", MyTranslation.FW.Traduction.rs_CleDeLicence) { IsRequired = true };

        #endregion

        #region Command

        /// <summary>
        /// Génère la command create
        /// </summary>
        public static void Generer(Command parent)
        {
            Command command = new("create", MyTranslation.FW.Traduction.rs_cli_DescriptionCommandeAccountCreate);
            command.AddOption(_OptLicenceKey);
            command.SetHandler(Appliquer);
            parent.AddCommand(command);
        }

        /// <summary>
        /// Execut la command create
        /// </summary>
        private static async Task<int> Appliquer(InvocationContext context)
        {
            string licenceKey = context.ParseResult.GetValueForOption(_OptLicenceKey);
            
            // A failed authentication check returns its own error code instead of the generic one
            // used for every later failure.
            RetourAvecErreur<Authentification> retour = Helper.VerifierAuthentificationServer();
            if (retour.TryGetRetour(out Authentification? authent) == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return TelbeZaConstante.CodeErreur.SERVER_CHANGEONGLET_ERREUR;
            }

            // Serveur à contacter
            ConfigurationServeur configServeur = Helper.CreerConfigurationServeur(authent);

            using ServiceSerialisationClient serialisationServiceClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            // Initialisation comes before every other call on the client, and a failure here stops
            // the command.
            RetourAvecErreur result = serialisationServiceClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
            if (result.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(result);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // On de vérifie pas si le compte à créer porte le même nom qu'un autre déjà existant on peut avoir plusieurs comptes portant le même nom

            // mais on vérifie au moins qu'il n'y en a pas déjà un avec la même cle de license
            RetourAvecErreur<List<ComptePresentation>> resultComptes = serialisationServiceClient.GetComptes();
            if (resultComptes.TryGetRetour(out List<ComptePresentation>? comptes) == false)
            {
                Prompt.ShowRetourAvecErreur(resultComptes);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // String equality here is ordinal and case-sensitive, so a key that differs only in
            // letter case is not treated as a duplicate.
            if (comptes.Any(c => c.CleLicence == licenceKey) == true)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_UnCompteAvecLaMemeCleLicenceExisteDeja));
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // The account name is not a command option; it comes from the license information
            // returned for the key.
            RetourAvecErreur<SortieGetAccountInfoV2> resultCleLicense = serialisationServiceClient.GetLicenceInfo(licenceKey);
            if (resultCleLicense.TryGetRetour(out SortieGetAccountInfoV2? licenceInfo) == false)
            {
                Prompt.ShowRetourAvecErreur(resultCleLicense);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            string nomCompte = licenceInfo.NomCompte;
            EnumEditionProduit editionProduit;
            // The edition is converted through its integer value, so both enumerations must share
            // the same numbering; a null edition aborts before anything is created.
            if (licenceInfo.Edition != null)
                editionProduit = (EnumEditionProduit)(int)licenceInfo.Edition;
            else
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_Edition0LicenceNonRetrouve, licenceInfo.Edition)));
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            RetourAvecErreur<ComptePresentation> resultAjoutCompte = await serialisationServiceClient.AjouterCompteAsync(licenceKey, nomCompte, editionProduit, new MyIdentityProvider.Abstraction.Classe.ConfigurationIdentityProviderAucun(), false);
            if (resultAjoutCompte.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(resultAjoutCompte);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            // The new account becomes the CLI's current account, and the project, project login
            // and project password are emptied, leaving no project selected.
            authent.Compte = nomCompte;
            authent.Projet = "";
            authent.LoginProjet = "";
            authent.PasswordProjet = "";

            // The authentication is serialised into a binary persistent group, converted to a
            // dictionary group and written as the CLI authentication; if this fails, the server
            // account already exists but the local selection is not saved.
            MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire grpPers = MyPersistance.FW.Persistance.Interface.EnregistrableHelper.Enregistrer(authent);
            RetourAvecErreur resultEnregistrement = MyKernel.BI.PersistanceConfiguration.Fabrique.FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(grpPers.ToGroupePersistantDico());
            if(resultEnregistrement.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(resultEnregistrement);
                return TelbeZaConstante.CodeErreur.GENERIQUE;
            }

            Prompt.ShowInformation(string.Format(MyTranslation.FW.Traduction.rs_cli_Compte0Licence1Ajouted, nomCompte, licenceKey));

            return TelbeZaConstante.CodeErreur.SUCCES;
        }
        #endregion
    }
}
