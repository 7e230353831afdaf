/*
 * Abstract base for verbs that sign in to a Report Server account. It adds host, port,
 * secure-connection, account, password and remember-me options to the generic ones. Concrete verbs
 * derive from it and add only their own options, so each of them accepts the same connection
 * switches.
 */
using CommandLine;
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI;
using TelbeZa.Obsolete.Helper;
using System.Security;

namespace TelbeZa.Obsolete.Commande
{
    /// <summary>
    /// Commande nécessitant de se connecter à une instance du Report Server
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class CommandeAvecGestionDuCompteBase : CommandeGeneriqueBase
    {
        #region Commande CommandLine

        [Option("host", HelpText = "bonjour")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string Host { get; set; }


        /// <summary>
        /// Bound as an int: a non-numeric value makes the parser fail, and an absent --port leaves
        /// 0.
        /// </summary>
        [Option("port", Required = false, HelpText = "port pour se connecter au Report Server")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public int Port { get; set; }


        [Option("secure-connection", Required = false, HelpText = "Utiliser une connection sécurisée.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? SecureConnection { get; set; }
        /// <summary>
        /// Only "true", ignoring case, turns SSL on; a missing option or any other text gives
        /// false.
        /// </summary>
        internal bool IsSSL { get => !string.IsNullOrEmpty(SecureConnection) && SecureConnection.Equals("true", StringComparison.OrdinalIgnoreCase); }


        [Option("account", HelpText = "Nom du compte avec lequel vous souhaitez vous connecter sur le Report Server")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Account { get; set; }


        [Option("password", HelpText = "Mot de passe pour se connecter à un compte du Report Server")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Password { get; set; }


        /// <summary>
        /// Kept as raw text; unlike the secure-connection option, this class derives no bool from
        /// it.
        /// </summary>
        [Option("remember-me", Required = false, HelpText = "Se souvenir de moi")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? RememberMe { get; set; }
        #endregion
    }
}
