/*
 * Registers a "balancing" subcommand under the given parent and lets the list, add, remove and
 * test command classes each attach their own subcommand to it before it joins the tree.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Text.Json;
using MyTranslation.FW;
using TelbeZa.Commandes.Rooted.Server.Conf.Balancing.Commands;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Balancing
{
	static class BalancingModule
	{
		public static void Generer(Command parent)
		{
			var commande = new Command("balancing", Traduction.rs_cli_DescriptionModuleBalancing);

			ListCommand.Generer(commande);
			AddCommand.Generer(commande);
			RemoveCommand.Generer(commande);
			TestCommand.Generer(commande);

			parent.AddCommand(commande);
		}
	}
}
