/*
 * Declares the export-project-groups-users verb. It adds no options and inherits the project
 * connection options and the required --file path.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("export-project-groups-users", HelpText = "Exporter les jointures entre utilisateurs et groupes")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ExporterProjetGroupesUtilisateurs : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ExportProjectGroupsUsers; }
    }
}
