/*
 * Builds the "groups" command, attaches the import, export, list, attribute and members
 * subcommands, then adds it under the parent.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Groups.Attributs;
using TelbeZa.Commandes.Rooted.Project.Groups.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Groups;

internal static class GroupssModule
{
    public static void Generer(Command parent)
    {
        var command = new Command("groups", Traduction.rs_cli_DescriptionModuleProjectGroups);

        ImportCommand.Generer(command);
        ExportCommand.Generer(command);
        // This ListCommand resolves to the Groups.Commands one; the members list is reached only
        // through MembersModule.
        ListCommand.Generer(command);
        AttributsModule.Generer(command);
        Members.MembersModule.Generer(command);

        parent.AddCommand(command);
    }
}
