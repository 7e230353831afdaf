/*
 * Declares the export-license-users verb: an optional target file and an export-password flag on
 * top of the Report Server connection options.
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("export-license-users", HelpText = "Exporter les utilisateurs licences")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ExporterLicenceUtilisateur : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ExportLicenseUsers; }

        #region Commande CommandLine
        [Option("File", Required = false, HelpText = "Chemin du fichier sur lequel vous voulez exporter. Le fichier peut exister ou ne pas exister.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? File { get; set; }


        [Option("export-password", Required = false, HelpText = "Exporter les mots de passe encryptés", Default = "false")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? ExportPassword { get; set; }
        /// <summary>
        /// Default = "false" makes the parser fill ExportPassword when the option is absent, so the
        /// getter then sees "false" and yields false. Only "true", ignoring case, yields true.
        /// </summary>
        public bool IsExportPassword { get => ExportPassword.Equals("true", StringComparison.OrdinalIgnoreCase); }
        #endregion
    }
}
