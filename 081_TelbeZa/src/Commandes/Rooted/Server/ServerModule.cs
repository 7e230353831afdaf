/*
 * Builds the "server" command, fills it with the accounts, projects and conf groups, and adds it
 * to the parent; RootedModule calls this with the root command, giving paths such as "server
 * projects list".
 */
using TelbeZa.Commandes.Rooted.Server.Accounts;
using TelbeZa.Commandes.Rooted.Server.Conf;
using TelbeZa.Commandes.Rooted.Server.Projects;
using MyTranslation.FW;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Server {
    internal static class ServerModule {
        public static void Generer(Command parent) {
            Command command = new(name: "server",
                                        description: Traduction.rs_cli_DescriptionModuleServeur);
            AccountsModule.Generer(command);
            ProjectsModule.Generer(command);
            ConfModule.Generer(command);

            parent.AddCommand(command);
        }
    }
}
