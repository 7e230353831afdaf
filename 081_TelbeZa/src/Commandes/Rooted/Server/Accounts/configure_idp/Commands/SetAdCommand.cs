/*
 * Defines the "set-ad" subcommand, which points the authenticated account at an Active Directory
 * identity provider. The handler authenticates and opens a serialisation client, then reads the
 * host, login, password and auto-synchronisation options. It builds a
 * ServiceIdentityProviderClient around a ConfigurationIdPActiveDirectory and requires both
 * Initialiser and TesterConnexion to succeed. Only then are the provider configuration and the
 * synchronisation flag written onto the account and saved with ModifierCompteAsync.
 */
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Service.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.configure_idp.Commands;

internal static class SetAdCommand
{
    private static readonly Option<String> _OptAdHost = new("--host", Traduction.rs_Domaine) { IsRequired = true };
    /// <summary>
    /// Login and password default to empty strings, so omitting them passes "" into the Active
    /// Directory configuration rather than null.
    /// </summary>
    private static readonly Option<String> _OptLogin = new("--login", () => "", Traduction.rs_IdentifiantFacultatif) { IsRequired = false };
    private static readonly Option<String> _OptPassword = new("--password", () => "", Traduction.rs_MotDePasseFacultatif) { IsRequired = false };
    /// <summary>
    /// Defaults to false and the handler assigns it unconditionally, so leaving the option out
    /// turns automatic synchronisation off on the saved account.
    /// </summary>
    private static readonly Option<Boolean> _OptIsSynchroAuto = new("--is-auto-synchro", () => false, Traduction.rs_SynchronisationAutoUserIdentityProvider) { IsRequired = false };

    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandSub = new Command("set-ad", Traduction.rs_cli_ConfigureActiveDirectory);

        commandSub.AddOption(_OptAdHost);
        commandSub.AddOption(_OptLogin);
        commandSub.AddOption(_OptPassword);
        commandSub.AddOption(_OptIsSynchroAuto);

        commandSub.SetHandler(Appliquer);

        parent.AddCommand( commandSub );
    }

    #endregion

    #region Methods private

    /// <summary>
    /// Returns 0 on success and 301 if the account authentication check fails. Returns 500 if
    /// either client fails to initialise, the connection test fails or the account update is
    /// refused.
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

        var rc2 = serviceSerialisation.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);

        if (!rc2.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc2, "");
            return 500;
        }

        // Options are read only after authentication and client initialisation have succeeded, so
        // a server problem is reported before any option value is used.
        var host = context.ParseResult.GetValueForOption(_OptAdHost);
        var login = context.ParseResult.GetValueForOption(_OptLogin);
        var password = context.ParseResult.GetValueForOption(_OptPassword);
        var isSynchroAuto = context.ParseResult.GetValueForOption(_OptIsSynchroAuto);

        // The identity provider client is built from the same server configuration as the
        // serialisation client, and tests the configuration it is given.
        var configurationIdentityProvider = new MyIdentityProvider.Abstraction.Classe.ConfigurationIdPActiveDirectory(host!, login!, password!);
        using var serviceIdentityProvider = new ServiceIdentityProviderClient(configurationServeur,
                                                                              configurationIdentityProvider,
                                                                              new ServiceIdentityProviderCallBackBouchon());

        var rc3 = serviceIdentityProvider.Initialiser();

        if (!rc3.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc3, "");
            return 500;
        }

        // The credentials are checked against the identity provider before anything is saved.
        var rc4 = serviceIdentityProvider.TesterConnexion();

        if (!rc4.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc4, "");
            return 500;
        }

        // The same ConfigurationIdPActiveDirectory instance that passed the connection test is the
        // one stored on the account.
        compteValidation.ConfigurationIdentityProvider = configurationIdentityProvider;
        compteValidation.IsSynchroAuto = isSynchroAuto;

        var rc5 = await serviceSerialisation.ModifierCompteAsync(compteValidation);

        if (!rc5.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc5, "");
            return 500;
        }

        // The confirmation uses the account's name and licence key as the two format arguments.
        Prompt.ShowInformation(string.Format(Traduction.rs_cli_Compte0Licence1Modified
                                           , compteValidation.NomCompte
                                           , compteValidation.CleLicence));

        return 0;
    }

    #endregion
}
