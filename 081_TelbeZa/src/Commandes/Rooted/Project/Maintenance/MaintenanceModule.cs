using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Maintenance.Commands;

namespace TelbeZa.Commandes.Rooted.Project.Maintenance;

/// <summary>
/// Groups the project maintenance commands (regenerate-ids) under "maintenance".
/// </summary>
internal static class MaintenanceModule
{
	public static void Generer(Command parent)
	{
		Command command = new Command("maintenance", "Project maintenance");
		RegenerateIdsCommand.Generer(command);
		parent.AddCommand(command);
	}
}
