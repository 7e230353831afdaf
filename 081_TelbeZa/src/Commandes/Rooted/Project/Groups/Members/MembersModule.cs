/*
 * Builds the "members" command with its single list subcommand, which prints the users of one
 * matched group, and adds it under the parent.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Groups.Members.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Members;

internal static class MembersModule
{
    public static void Generer(Command parent)
    {
        var command = new Command("members", Traduction.rs_AfficherUtilisateursDuGroupe);

        ListCommand.Generer(command);

        parent.AddCommand(command);
    }
}
