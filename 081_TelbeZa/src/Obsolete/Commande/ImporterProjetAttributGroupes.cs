/*
 * Declares the import-project-attributes-groups verb. It adds no options and inherits the project
 * connection options and the required --file path.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-project-attributes-groups", HelpText = "Importer les attributs des groupes du projet")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ImporterProjetAttributGroupes : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportProjectAttributesGroups; }
    }
}
