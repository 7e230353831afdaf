/*
 * Defines the "remove-license-user" command-line verb; it adds one required user-login option to
 * the account-management command base.
 */
using CommandLine;
using System.Reflection;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("remove-license-user")]
    [Obfuscation(Exclude = true)]
    internal sealed class SupprimerUtilisateurLicence : CommandeAvecGestionDuCompteBase
    {
        /// <summary>
        /// Fixed for this class, so every parsed instance of this verb reports the same command
        /// type.
        /// </summary>
        internal override Helper.EnumTypeCommande Type => Helper.EnumTypeCommande.RemoveLicenseUser;

        /// <summary>
        /// Login de l'utilisateur
        /// </summary>
        [Option("user-login", Required = true)]
        [Obfuscation(Exclude = true)]
        public string? UserLogin { get; set; }
    }
}
