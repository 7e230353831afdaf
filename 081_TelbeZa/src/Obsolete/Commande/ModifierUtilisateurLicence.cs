using CommandLine;
using System.Reflection;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("modify-license-user")]
    [Obfuscation(Exclude = true)]
    internal sealed class ModifierUtilisateurLicence : CommandeAvecGestionDuCompteBase
    {
        internal override Helper.EnumTypeCommande Type => Helper.EnumTypeCommande.ModifyLicenseUser;

        /// <summary>
        /// Login de l'utilisateur
        /// </summary>
        [Option("user-login", Required = true)]
        [Obfuscation(Exclude = true)]
        public string? UserLogin { get; set; }

        /// <summary>
        /// Mot de passe de l'utilisateur
        /// </summary>
        [Option("user-password")]
        [Obfuscation(Exclude = true)]
        public string? UserPassword { get; set; }

        /// <summary>
        /// Nom de l'utilisateur
        /// </summary>
        [Option("last-name")]
        [Obfuscation(Exclude = true)]
        public string? LastName { get; set; }

        /// <summary>
        /// Prénom de l'utilisateur
        /// </summary>
        [Option("first-name")]
        [Obfuscation(Exclude = true)]
        public string? FirstName { get; set; }

        /// <summary>
        /// Email de l'utilisateur
        /// </summary>
        [Option("email")]
        [Obfuscation(Exclude = true)]
        public string? Email { get; set; }

        /// <summary>
        /// Indique si le compte est defini par un controleur de domaine
        /// </summary>
        [Option("is-ad")]
        [Obfuscation(Exclude = true)]
        public string? IsAdValue { get; set; }

        /// <summary>
        /// Indique si le compte est utilisable
        /// </summary>
        [Option("is-active")]
        [Obfuscation(Exclude = true)]
        public string? IsActiveValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme manager pour l'outil décisionnel (si modification de la licence)
        /// </summary>
        [Option("is-manager")]
        [Obfuscation(Exclude = true)]
        public string? IsManagerValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme viewer pour l'outil décisionnel (si modification de la licence)
        /// </summary>
        [Option("is-viewer")]
        [Obfuscation(Exclude = true)]
        public string? IsViewerValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme center pour l'outil décisionnel (si modification de la licence)
        /// </summary>
        [Option("is-center")]
        [Obfuscation(Exclude = true)]
        public string? IsCenterValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme manager pour l'outil de location (si modification de la licence)
        /// </summary>
        [Option("is-manager-rent")]
        [Obfuscation(Exclude = true)]
        public string? IsManagerRentValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme viewer pour l'outil de location (si modification de la licence)
        /// </summary>
        [Option("is-viewer-rent")]
        [Obfuscation(Exclude = true)]
        public string? IsViewerRentValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme center pour l'outil de location (si modification de la licence)
        /// </summary>
        [Option("is-center-rent")]
        [Obfuscation(Exclude = true)]
        public string? IsCenterRentValue { get; set; }

        /// <summary>
        /// Indique si l'utilisateur est defini comme project creator (si modification de la licence)
        /// </summary>
        [Option("is-project-creator")]
        [Obfuscation(Exclude = true)]
        public string? IsProjectCreatorValue { get; set; }

        /// <summary>
        /// Indique si le compte est defini par un controleur de domaine!
        /// </summary>
        internal bool IsAD
        {
            get
            {
                return !string.IsNullOrEmpty(IsAdValue)
                    && IsAdValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si le compte est utilisable!
        /// </summary>
        internal bool IsActive
        {
            get
            {
                return string.IsNullOrEmpty(IsActiveValue)
                    || IsActiveValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme manager pour l'outil décisionnel!
        /// </summary>
        internal bool IsManager
        {
            get
            {
                return !string.IsNullOrEmpty(IsManagerValue)
                    && IsManagerValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme viewer pour l'outil décisionnel!
        /// </summary>
        internal bool IsViewer
        {
            get
            {
                return !string.IsNullOrEmpty(IsViewerValue)
                    && IsViewerValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme center pour l'outil décisionnel!
        /// </summary>
        internal bool IsCenter
        {
            get
            {
                return !string.IsNullOrEmpty(IsCenterValue)
                    && IsCenterValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme manager pour l'outil de location!
        /// </summary>
        internal bool IsManagerRent
        {
            get
            {
                return !string.IsNullOrEmpty(IsManagerRentValue)
                    && IsManagerRentValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme viewer pour l'outil de location!
        /// </summary>
        internal bool IsViewerRent
        {
            get
            {
                return !string.IsNullOrEmpty(IsViewerRentValue)
                    && IsViewerRentValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme center pour l'outil de location!
        /// </summary>
        internal bool IsCenterRent
        {
            get
            {
                return !string.IsNullOrEmpty(IsCenterRentValue)
                    && IsCenterRentValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur est defini comme project creator!
        /// </summary>
        internal bool IsProjectCreator
        {
            get
            {
                return !string.IsNullOrEmpty(IsProjectCreatorValue)
                    && IsProjectCreatorValue.Equals("true", System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
