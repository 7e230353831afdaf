/*
 * Declares the import-project-license-users verb. It adds no options, takes the project connection
 * options without a file path, and returns ImportProjetLicenceUtilisateurs as Type.
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-project-license-users", HelpText = "Importer les utilisateurs de licence dans le projet")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImportProjetLicenceUtilisateurs : CommandeProjetSansCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportProjetLicenceUtilisateurs; }
    }
}
