/*
 * Builds the "connections" command, attaches its show, configure, list and test subcommands, and
 * then adds it to the given parent command.
 */
using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Connections.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Connections;

internal static class ConnectionsModule
{
	public static void Generer(Command parent)
	{
		Command command = new Command("connections", Traduction.rs_cli_ModifierProprietesConnexion);
		ShowCommand.Generer(command);
		ConfigureCommand.Generer(command);
		ListCommand.Generer(command);
		TestCommand.Generer(command);
		parent.AddCommand(command);
	}
}
