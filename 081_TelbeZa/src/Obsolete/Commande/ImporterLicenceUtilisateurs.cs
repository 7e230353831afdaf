/*
 * Declares the import-license-users verb: a source file, a publish switch and an
 * update-current-users flag on top of the Report Server connection options. Unlike the license
 * export verbs, the file option here uses the lower-case long name file.
 */
using CommandLine;
using MyAdministrator.BI;
using GalroVik.FW.Cryptage;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("import-license-users", HelpText = "Importer les utilisateurs licences")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ImporterLicenceUtilisateurs : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ImportLicenseUsers; }

        #region Commande CommandLine
        [Option("file", HelpText = "Chemin du fichier source. Le fichier doit exister.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? File { get; set; }


        /// <summary>
        /// Bool switch: --publish alone sets true and takes no value, unlike the text-based update
        /// flag that follows.
        /// </summary>
        [Option("publish", Required = false, HelpText = "Publier les utilisateurs et les groupes")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsPublier { get; set; }


        [Option("update-current-users", HelpText = "Mettre à jour les utilisateurs courants.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UpdateCurrentUsers { get; set; }
        public bool IsUpdateCurrentUsers { get => !string.IsNullOrEmpty(UpdateCurrentUsers) && UpdateCurrentUsers.Equals("true", StringComparison.OrdinalIgnoreCase); }
        #endregion
    }
}
