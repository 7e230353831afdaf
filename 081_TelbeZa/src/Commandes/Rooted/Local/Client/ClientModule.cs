/*
 * Builds the "client" subcommand, attaches the reference-server and remove-server subcommands to
 * it, and only then adds the finished command to the given parent.
 */
using System.CommandLine;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Local.Client;

/// <summary>
/// Module local client
/// </summary>
internal static class ClientModule
{
    /// <summary>
    /// Créer le module
    /// </summary>
    /// <returns></returns>
    public static void Generer(Command parent)
    {
        Command moduleCommand = new Command("client", Traduction.rs_cli_DescriptionModuleLocalClient);

        Commands.ReferenceServerCommand.Generer(moduleCommand);
        Commands.RemoveServerCommand.Generer(moduleCommand);

        parent.AddCommand(moduleCommand);
    }
}
