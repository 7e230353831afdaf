using System.CommandLine;
using TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Users.Attributs
{
    /// <summary>
    /// Groups the export, import and list subcommands under "attributes".
    /// </summary>
    internal static class AttributsModule
    {
        public static void Generer(Command parent)
        {
            Command cmd = new("attributes", Traduction.rs_AttributsUtilisateurs);

#if PERSISTANCE_PROJET_CLIENT
            ExportCommand.Generer(cmd);
#endif
#if PERSISTANCE_PROJET_CLIENT
            ImportCommand.Generer(cmd);
#endif
            ListCommand.Generer(cmd);

            parent.AddCommand(cmd);
        }
    }
}
