/*
 * Declares the import-license-groups verb: a source file path bound to --File and an
 * update-current-groups flag, added to the Report Server connection options.
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-license-groups", HelpText = "Importer les groupes de licence")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImporterLicenceGroupes : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportLicenseGroups; }

        #region Commande CommandLine
        [Option("File", HelpText = "Chemin du fichier source. Le fichier doit exister.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? File { get; set; }


        [Option("update-current-groups", HelpText = "Mettre à jour les groupes courants.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UpdateCurrentGroups { get; set; }
        /// <summary>
        /// False unless the text equals "true" ignoring case, so omitting --update-current-groups
        /// gives false.
        /// </summary>
        public bool IsUpdateCurrentGroups { get => !string.IsNullOrEmpty(UpdateCurrentGroups) && UpdateCurrentGroups.Equals("true", StringComparison.OrdinalIgnoreCase); }
        #endregion
    }
}
