/*
 * Builds the "configure-idp" command node with its remove, set-ad and set-entra-id subcommands and
 * registers it under the parent passed in, which AccountsModule supplies as the accounts node.
 */
using TelbeZa.Commandes.Rooted.Server.Accounts.configure_idp.Commands;
using MyTranslation.FW;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Server.Accounts.configure_idp;

internal static class ConfigureIdpModule
{
    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandModule = new Command("configure-idp", Traduction.rs_cli_DescriptionConfigureFournisseurIdentite);

        RemoveCommand.Generer(commandModule);
        SetAdCommand.Generer(commandModule);
        SetEntraIDCommand.Generer(commandModule);

        parent.AddCommand(commandModule);
    }

    #endregion
}
