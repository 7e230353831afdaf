/*
 * Declares the import-project-attributes-users verb. It adds no options and inherits the project
 * connection options and the required --file path.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-project-attributes-users", HelpText = "Importer les attributs des utilisateurs du projet")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImporterProjetAttributUtilisateur : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportProjectAttributesUsers; }
    }
}
