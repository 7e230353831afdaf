/*
 * Declares the create-project verb. With the Report Server connection options it requires the new
 * project's name and its administrator login; the administrator password is optional.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("create-project", HelpText = "Creer un nouveau projet sur le Report Server")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class CreerProjet : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.CreateProject; }

        #region CommandLine.Parser
        [Option("login-admin", Required = true, HelpText = "Login compte administrateur du projet à créer")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? LoginAdmin { get; set; }


        [Option("password-admin", Required = false, HelpText = "Mot de passe du compte administrateur du projet à créer")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? PasswordAdmin { get; set; }


        /// <summary>
        /// Bound to --name. This NomProjet is separate from the --project option of the
        /// project-connection base, which this class does not inherit.
        /// </summary>
        [Option("name", Required = true, HelpText = "Nom du projet")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string NomProjet { get; set; }
        #endregion
    }
}
