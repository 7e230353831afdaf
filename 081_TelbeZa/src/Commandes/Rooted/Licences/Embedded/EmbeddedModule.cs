using System.CommandLine;
using TelbeZa.Commandes.Rooted.Licences.Embedded.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Embedded;

/// <summary>
/// Module regroupant les commandes de publication des licences embarquées.
/// </summary>
internal static class EmbeddedModule
{
    /// <summary>
    /// Adds the "embedded" command group, which contains only the publish command.
    /// </summary>
    public static void Generer(Command parent)
    {
        Command moduleCommande = new("embedded", Traduction.rs_cli_DescriptionModuleEmbedded);
        PublishCommand.Generer(moduleCommande);

        parent.AddCommand(moduleCommande);
    }
}
