/*
 * Builds the "server" subcommand holding startService and stopService. The child commands are
 * attached first, and the finished command is added to the parent last.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Local.Server.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Local.Server;

/// <summary>
/// Module local Server
/// </summary>
internal static class ServerModule
{
    /// <summary>
    /// Créer le module
    /// </summary>
    /// <returns></returns>
    public static void Generer(Command parent)
    {
        Command moduleCommand = new Command("server", Traduction.rs_cli_DescriptionModuleLocalServer);

        StartServiceCommand.Generer(moduleCommand);
        StopServiceCommand.Generer(moduleCommand);

        parent.AddCommand(moduleCommand);
    }
}
