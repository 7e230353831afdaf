/*
 * Builds the "accounts" command node, attaches the list, create and delete subcommands and the
 * configure-idp subtree to it, then registers the node under the given parent.
 */
using TelbeZa.Commandes.Rooted.Server.Accounts.Commands;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Server.Accounts;

internal static class AccountsModule
{
    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandModule = new Command("accounts", MyTranslation.FW.Traduction.rs_cli_DescriptionModuleServeurCompte);

        TelbeZa.Commandes.Rooted.Server.Accounts.Commands.ListCommand.Generer(commandModule);
        TelbeZa.Commandes.Rooted.Server.Accounts.Commands.CreateCommand.Generer(commandModule);
        TelbeZa.Commandes.Rooted.Server.Accounts.Commands.DeleteCommand.Generer(commandModule);

        // configure-idp sits one level deeper, so its commands are reached as accounts
        // configure-idp followed by the subcommand name.
        TelbeZa.Commandes.Rooted.Server.Accounts.configure_idp.ConfigureIdpModule.Generer( commandModule );

        parent.AddCommand(commandModule);
    }

    #endregion
}
