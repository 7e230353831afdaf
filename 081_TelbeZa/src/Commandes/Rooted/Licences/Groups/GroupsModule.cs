/*
 * Builds the "groups" command and attaches the list, set-licence, list-members, export and import
 * subcommands in that order. It then adds the whole command to the parent.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Licences.Groups.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Groups;

internal static class GroupsModule
{
    #region methods

    public static void Generer(Command parent)
    {
        Command cmd = new ("groups", Traduction.rs_cli_DescriptionModuleGroupesLicences);

        ListCommand.Generer(cmd);
        SetLicencesCommand.Generer(cmd);
        ListMembersCommand.Generer(cmd);
        ExportCommand.Generer(cmd);
        ImportCommand.Generer(cmd);
        parent.AddCommand(cmd);
    }

    #endregion
}
