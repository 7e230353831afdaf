/*
 * Builds the "attributes" subcommand, attaches its export, import and list children in that order,
 * and adds it under the given parent command.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Users.Attributs
{
    internal static class AttributsModule
    {
        public static void Generer(Command parent)
        {
            Command cmd = new("attributes", Traduction.rs_AttributsUtilisateurs);

            ExportCommand.Generer(cmd);
            ImportCommand.Generer(cmd);
            ListCommand.Generer(cmd);

            parent.AddCommand(cmd);
        }
    }
}
