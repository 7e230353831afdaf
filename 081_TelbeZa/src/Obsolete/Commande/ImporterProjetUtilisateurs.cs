/*
 * Declares the import-project-users verb. It adds no options, relies on the inherited project
 * connection options and required --file path, and returns ImportProjectUsers as Type.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-project-users", HelpText = "Importer les utilisateurs, les mots de passe, les actions autorisées de chaque utilisateur, ainsi que les jointures entre ces utilisateurs et les groupes")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImporterProjetUtilisateurs : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportProjectUsers; }
    }
}
