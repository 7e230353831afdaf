/*
 * Declares the export-project-users verb. It adds no options, relies on the inherited project
 * connection options and required --file path, and returns ExportProjectUsers as its Type.
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("export-project-users", HelpText = "Exporter les utilisateurs, les mots de passe, les actions autorisées de chaque utilisateur, ainsi que les jointures entre ces utilisateurs et les groupes")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ExporterProjetUtilisateurs : CommandeProjetAvecCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ExportProjectUsers; }
    }
}
