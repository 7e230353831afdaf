/*
 * Assembles the "users" command by letting each command class and submodule register itself on it,
 * then attaches the finished command to the parent supplied by the project module.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Users.Import;
using TelbeZa.Commandes.Rooted.Project.Users.Attributs;
using TelbeZa.Commandes.Rooted.Project.Users.Commands;

namespace TelbeZa.Commandes.Rooted.Project.Users
{
    /// <summary>
    /// Module de commande Rooted pour les utilisateurs
    /// </summary>
    internal static class UsersModule
    {
        /// <summary>
        /// Génération du module users
        /// </summary>
        public static void Generer(System.CommandLine.Command parent)
        {
            System.CommandLine.Command command = new("users", MyTranslation.FW.Traduction.rs_cli_DescriptionModuleProjectUsers);

            ListCommand.Generer(command);
            CreateCommand.Generer(command);
            RemoveCommand.Generer(command);
            ModifyCommand.Generer(command);
            ExportCommand.Generer(command);
            // ImportModule adds an "import" command with its own CSV and license-key children, one
            // level deeper than the leaf commands registered above.
            ImportModule.Generer(command);
            AttributsModule.Generer(command);

            parent.AddCommand(command);
        }
    }
}
