/*
 * Builds the "projects" command, attaches the list, create, reference and remove subcommands to
 * it, and adds it under the given parent, which ServerModule passes as the "server" command.
 */
using TelbeZa.Commandes.Rooted.Server.Projects.Commands;
using MyTranslation.FW;
using System.CommandLine;

namespace TelbeZa.Commandes.Rooted.Server.Projects {
    internal static class ProjectsModule {
        public static void Generer(Command parent) {
            Command command = new(name: "projects",
                                        description: Traduction.rs_cli_DescriptionModuleServeurProjets);
            ListCommand.Generer(command);
            CreateCommand.Generer(command);
            ReferenceCommand.Generer(command);
            RemoveCommand.Generer(command);

            parent.AddCommand(command);
        }
    }
}
