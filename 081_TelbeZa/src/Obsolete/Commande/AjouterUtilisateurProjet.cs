/*
 * Declares the add-project-user verb on the project-connection base, so it takes host, account,
 * project, login and password options rather than the Report Server account ones. Login, last
 * name, first name and email are all required. The two flags follow the same text-to-bool rules as
 * in add-license-user, with IsActive defaulting to true.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("add-project-user", HelpText = "Ajouter un utilisateur au projet")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class AjouterUtilisateurProjet : CommandeProjetSansCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.AddProjectUser; }

        #region CommandLine.Parser
        [Option("user-login", Required = true, HelpText = "Identité de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UserLogin { get; set; }
        
        /// <summary>
        /// Unlike add-license-user, the names and email are Required here, so the parser rejects
        /// the command when any one of them is missing.
        /// </summary>
        [Option("last-name", Required = true, HelpText = "Nom de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? LastName { get; set; }


        [Option("first-name", Required = true, HelpText = "Prénom de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? FirstName { get; set; }


        [Option("email", Required = true, HelpText = "Email de l'utilisateur.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Email { get; set; }


        [Option("is-ad", Required = false, HelpText = "Y a t-il de l'imformation d'identité (Notament le mot de passe) pour cet utilisateur, fournit par l'Active Directory.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsAdValue { get; set; }
        internal bool IsAD { get => !string.IsNullOrEmpty(IsAdValue) && IsAdValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("is-active", Required = false, HelpText = "Cet utilisateur doit-il être actif.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsActiveValue { get; set; }
        /// <summary>
        /// An empty or missing --is-active counts as active; "false" or any other text that is not
        /// "true" turns it off.
        /// </summary>
        internal bool IsActive { get => string.IsNullOrEmpty(IsActiveValue) || IsActiveValue.Equals("true", StringComparison.OrdinalIgnoreCase); }

        #endregion
    }
}
