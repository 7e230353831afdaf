/*
 * Creates the "attributes" command, lets the export, import and list classes add their subcommands
 * to it, then attaches it under the parent.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Groups.Attributs.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Groups.Attributs;

internal static class AttributsModule
{
	public static void Generer(Command parent)
	{
		Command command = new Command("attributes", Traduction.rs_AttributsGroupes);
		ExportCommand.Generer(command);
		ImportCommand.Generer(command);
		ListCommand.Generer(command);
		parent.AddCommand(command);
	}
}
