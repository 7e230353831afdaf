/*
 * Declares the export-license-groups verb, which adds only an optional target file path, bound to
 * the capitalised long name File, to the Report Server connection options.
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("export-license-groups", HelpText = "Exporter les groupes de licence")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ExporterLicenceGroupe : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ExportLicenseGroups; }

        #region Commande CommandLine
        [Option("File", Required = false, HelpText = "Chemin du fichier sur lequel vous voulez exporter. Le fichier peut exister ou ne pas exister.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? File { get; set; }
        #endregion
    }
}
