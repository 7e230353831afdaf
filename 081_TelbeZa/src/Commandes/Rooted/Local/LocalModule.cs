/*
 * Builds the "local" subcommand, fills it with the client and server modules, and then attaches it
 * to the parent as the local branch of the command tree.
 */
using System.CommandLine;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Local;

/// <summary>
/// Module local
/// </summary>
internal static class LocalModule
{
    public static void Generer(Command parent)
    {
        Command moduleCommand = new Command("local", Traduction.rs_cli_DescriptionModuleLocal);

        TelbeZa.Commandes.Rooted.Local.Client.ClientModule.Generer(moduleCommand);
        Server.ServerModule.Generer(moduleCommand);

        parent.AddCommand(moduleCommand);
    }
}
