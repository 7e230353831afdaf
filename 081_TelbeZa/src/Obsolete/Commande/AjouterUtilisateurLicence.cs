/*
 * Declares the add-license-user verb, whose options describe one license user on top of the
 * inherited Report Server connection options. Identity fields are kept as strings. Each role or
 * status flag is read as text and turned into a bool by an internal property, so the parser never
 * rejects a flag value. Only IsActive defaults to true when its option is missing; every other
 * flag is false unless its text equals "true".
 */
using CommandLine;
using MyAdministrator.BI;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("add-license-user", HelpText = "Ajouter un utilisateur à la licence")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class AjouterUtilisateurLicence : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.AddLicenseUser; }

        #region CommandLine.Parser
        /// <summary>
        /// Required = true makes the parser fail with an error when --user-login is absent, so
        /// UserLogin is set for any parsed instance of this verb.
        /// </summary>
        [Option("user-login", Required = true, HelpText = "Identité de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UserLogin { get; set; }


        /// <summary>
        /// Optional, so UserPassword is null when --user-password is omitted; this class applies no
        /// conversion to it.
        /// </summary>
        [Option("user-password", Required = false, HelpText = "Mot de passe de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UserPassword { get; set; }


        /// <summary>
        /// The Active Directory condition in the help text of --last-name, --first-name and --email
        /// is not enforced by the parser: all three stay optional and are null when omitted.
        /// </summary>
        [Option("last-name", Required = false, HelpText = "Nom de l'utilisateur. Requis lorsqu'il s'agit d'un utilisateur interne qui n'est pas créé depuis l'Active Directory.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? LastName { get; set; }


        [Option("first-name", Required = false, HelpText = "Prénom de l'utilisateur. Requis lorsqu'il s'agit d'un utilisateur interne qui n'est pas créé depuis l'Active Directory.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? FirstName { get; set; }


        [Option("email", Required = false, HelpText = "Email de l'utilisateur. Requis lorsqu'il s'agit d'un utilisateur interne qui n'est pas créé depuis l'Active Directory.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Email { get; set; }


        [Option("is-ad", Required = false, HelpText = "Y a t-il de l'imformation d'identité (Notament le mot de passe) pour cet utilisateur, fournit par l'Active Directory.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsAdValue { get; set; }
        /// <summary>
        /// Case-insensitive exact match: "TRUE" or "true" give true, while null, empty, "yes", "1"
        /// or " true" with a leading space give false.
        /// </summary>
        internal bool IsAD { get => !string.IsNullOrEmpty(IsAdValue) && IsAdValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-active", Required = false, HelpText = "Cet utilisateur doit-il être actif.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsActiveValue { get; set; }
        /// <summary>
        /// Inverted default compared with the other flags: null or empty yields true, "True" yields
        /// true, and any other text such as "false" or "no" yields false.
        /// </summary>
        internal bool IsActive { get => string.IsNullOrEmpty(IsActiveValue) || IsActiveValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-manager", Required = false, HelpText = "Cet utilisateur est-il manager des groupes BI pour les projets BI.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsManagerValue { get; set; }
        /// <summary>
        /// Same rule as IsAD: only text equal to "true", ignoring case, sets the flag.
        /// </summary>
        internal bool IsManager { get => !string.IsNullOrEmpty(IsManagerValue) && IsManagerValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-viewer", Required = false, HelpText = "Cet utilisateur utilisera-t-il les projets BI.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsViewerValue { get; set; }
        internal bool IsViewer { get => !string.IsNullOrEmpty(IsViewerValue) && IsViewerValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-center", Required = false, HelpText = "Cet utilisateur est-il administrateur du centre BI.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsCenterValue { get; set; }
        internal bool IsCenter { get => !string.IsNullOrEmpty(IsCenterValue) && IsCenterValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-manager-rent", Required = false, HelpText = "Cet utilisateur est-il manager des groupes BI pour le renting.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsManagerRentValue { get; set; }
        /// <summary>
        /// The -rent flags are separate options from IsManager, IsViewer and IsCenter, so passing
        /// --is-manager true alone leaves IsManagerRent false.
        /// </summary>
        internal bool IsManagerRent { get => !string.IsNullOrEmpty(IsManagerRentValue) && IsManagerRentValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-viewer-rent", Required = false, HelpText = "Cet utilisateur utilisera-t-il le renting.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsViewerRentValue { get; set; }
        internal bool IsViewerRent { get => !string.IsNullOrEmpty(IsViewerRentValue) && IsViewerRentValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-center-rent", Required = false, HelpText = "Cet utilisateur est-il administrateur du centre BI pour le renting.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsCenterRentValue { get; set; }
        internal bool IsCenterRent { get => !string.IsNullOrEmpty(IsCenterRentValue) && IsCenterRentValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-project-creator", Required = false, HelpText = "Cet utilisateur pourra t-il créer des projets.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsProjectCreatorValue { get; set; }
        /// <summary>
        /// Omitting --is-project-creator gives false, as does any value other than "true" ignoring
        /// case.
        /// </summary>
        internal bool IsProjectCreator { get => !string.IsNullOrEmpty(IsProjectCreatorValue) && IsProjectCreatorValue.Equals("true", StringComparison.OrdinalIgnoreCase); }

        #endregion

    }
}
