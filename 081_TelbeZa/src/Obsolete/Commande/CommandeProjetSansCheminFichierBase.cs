/*
 * Abstract base for verbs that work on one project. It maps host, account, project, login and
 * password onto project-side properties. The long names host, account and password also appear in
 * the account-management base, but the two bases are separate branches, so no verb gets both sets.
 */
using CommandLine;
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using TelbeZa.Obsolete.Helper;
using System.Security;

namespace TelbeZa.Obsolete.Commande
{
    /// <summary>
    /// Commande nécessitant une connexion au projet
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class CommandeProjetSansCheminFichierBase : CommandeGeneriqueBase
    {
        #region Commande CommandLine
        [Option("host", Required = false, HelpText = "Nom du serveur sur lequel se trouve le projet")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string NomServeur { get; set; }


        [Option("account", Required = false, HelpText = "Nom du compte sur lequel se trouve le projet")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? NomCompte { get; set; }
        

        [Option("project", HelpText = "Nom du projet")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string NomProjet { get; set; }


        [Option("login", HelpText = "Login")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string Login { get; set; }


        [Option("password", HelpText = "Mot de passe en clair. Ce mot de passe sera encrypté sur le report server")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? MotDePasse { get; set; }
        /// <summary>
        /// Recomputed on each read: the plain password is turned into a SecureString and passed to
        /// MyDES.Crypter with Login as the second argument, so the value depends on both MotDePasse
        /// and Login.
        /// </summary>
        internal string MotDePasseCrypted { get => MyDES.Crypter(MotDePasse.ToSecureString(), Login); }
        #endregion

    }
}
