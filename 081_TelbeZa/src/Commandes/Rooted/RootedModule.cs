/*
 * Fills the root command with every top-level entry. These are the single commands version, info,
 * login, logout and the account and project selectors, then the licences, server, project and
 * local groups, and finally open. Each Generer call adds its own commands to the command it is
 * given.
 */
using TelbeZa.Commandes.Rooted.Commands;
using TelbeZa.Commandes.Rooted.Licences;
using TelbeZa.Commandes.Rooted.Local;
using TelbeZa.Commandes.Rooted.Project;
using TelbeZa.Commandes.Rooted.Server;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted {
    internal static class RootedModule {
        public static void Generer(Command rootCommand) {
            VersionCommand.Generer(rootCommand);
            InfoCommand.Generer(rootCommand);
            LoginCommand.Generer(rootCommand);
            LogoutCommand.Generer(rootCommand);
            SelectAccountCommand.Generer(rootCommand);
            SelectProjectCommand.Generer(rootCommand);

            LicencesModule.Generer(rootCommand);
            ServerModule.Generer(rootCommand);
            ProjectModule.Generer(rootCommand);
            LocalModule.Generer(rootCommand);

            OpenCommand.Generer(rootCommand);
        }
    }
}
