/*
 * Declares the import-project-groups-users verb. It adds no options and inherits the project
 * connection options and the required --file path.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-project-groups-users", HelpText = "Importer les jointures entre utilisateurs et groupes")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImporterProjetGroupeUtilisateur : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportProjectGroupsUsers; }
    }
}
