/*
 * Builds the "project" command with its users, groups, connections and maintenance subcommand
 * trees, and attaches it under the parent command it is given.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Users;
using TelbeZa.Commandes.Rooted.Project.Groups;
using TelbeZa.Commandes.Rooted.Project.Maintenance;
using TelbeZa.Commandes.Rooted.Project.Connections;

namespace TelbeZa.Commandes.Rooted.Project
{
    /// <summary>
    /// Module de commande Rooted pour les projets
    /// </summary>
    internal static class ProjectModule
    {
        /// <summary>
        /// Génération du module projet
        /// </summary>
        public static void Generer(System.CommandLine.Command parent)
        {
            System.CommandLine.Command command = new("project", MyTranslation.FW.Traduction.rs_cli_DescriptionModuleProjet);

            // Each module's Generer adds its own subtree to the command passed in, so all four
            // subtrees hang directly under "project".
            UsersModule.Generer(command);
            GroupssModule.Generer(command);
            ConnectionsModule.Generer(command);
            MaintenanceModule.Generer(command);

            parent.AddCommand(command);
        }
    }
}
