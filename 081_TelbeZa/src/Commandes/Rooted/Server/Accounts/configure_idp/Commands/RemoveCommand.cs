/*
 * Defines the "remove" subcommand, which clears the identity-provider setting of the authenticated
 * account. Its handler authenticates against the server and opens a serialisation client for the
 * TelbeZa product. It then replaces the account's provider configuration with a
 * ConfigurationIdentityProviderAucun instance and saves the account through ModifierCompteAsync.
 * Each step stops at the first failure and prints the returned error.
 */
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.configure_idp.Commands;

internal static class RemoveCommand
{
    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandSub = new Command("remove", Traduction.rs_cli_DescriptionCommandeRemoveIDP);

        commandSub.SetHandler(Appliquer);
        
        parent.AddCommand(commandSub);
    }

    #endregion

    #region Methods private

    /// <summary>
    /// Returns 301 when the account authentication check fails. Returns 500 when the client cannot
    /// initialise or the update is refused. Returns 0 after printing the account name and licence
    /// key.
    /// </summary>
    private static async Task<Int32> Appliquer(InvocationContext context)
    {
        // Connexion au serveur
        // Authentification
        var rc1 = Helper.VerifierAuthentificationServerCompte();

        if (!rc1.TryGetRetour(out var data))
        {
            Prompt.ShowRetourAvecErreur(rc1, "");
            return 301;
        }

        var (authentification, compteValidation) = data;

        var configurationServeur = Helper.CreerConfigurationServeur(authentification);

        // Création du client RPC
        using var serviceSerialisation = new ServiceSerialisationClient(configurationServeur, new ServiceSerialisationCallBackBouchon());

        var rc2 = serviceSerialisation.Initialiser(EnumProduit.TelbeZa, true);

        if (!rc2.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc2, "");
            return 500;
        }

        // This handler changes only the provider configuration and does not assign IsSynchroAuto.
        compteValidation.ConfigurationIdentityProvider = new ConfigurationIdentityProviderAucun();

        var rc3 = await serviceSerialisation.ModifierCompteAsync(compteValidation);

        if (!rc3.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc3, "");
            return 500;
        }

        Prompt.ShowInformation(string.Format(Traduction.rs_cli_Compte0Licence1Modified
                                           , compteValidation.NomCompte
                                           , compteValidation.CleLicence));

        return 0;
    }

    #endregion

}
