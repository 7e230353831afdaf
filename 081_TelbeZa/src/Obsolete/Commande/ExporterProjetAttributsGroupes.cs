/*
 * Declares the export-project-attributes-groups verb. It has no options of its own and inherits
 * the project connection options and the required --file path.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("export-project-attributes-groups", HelpText = "Exporter les attributs des groupes du projet")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ExporterProjetAttributsGroupes : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande  Type { get => EnumTypeCommande.ExportProjectAttributesGroups; }
    }
}
