using CommandLine;
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using System.Reflection;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("verify-obsolescence")]
    [Obfuscation(Exclude = true)]
    internal sealed class VerifierObsolescence : CommandeGeneriqueBase
    {
        internal override Helper.EnumTypeCommande Type => Helper.EnumTypeCommande.VerifyObsolescence;

        /// <summary>
        /// Nom du serveur
        /// </summary>
        [Option("host")]
        [Obfuscation(Exclude = true)]
        public string? NomServeur { get; set; }

        /// <summary>
        /// Nom du compte d'administration!
        /// </summary>
        [Option("account")]
        [Obfuscation(Exclude = true)]
        public string? NomCompte { get; set; }

        /// <summary>
        /// Nom du projet inclus!
        /// </summary>
        [Option("project")]
        [Obfuscation(Exclude = true)]
        public string? NomProjet { get; set; }

        /// <summary>
        /// Login de l'administrateur!
        /// </summary>
        [Option("login")]
        [Obfuscation(Exclude = true)]
        public string? Login { get; set; }

        /// <summary>
        /// Mot de passe de l'administrateur!
        /// </summary>
        [Option("password")]
        [Obfuscation(Exclude = true)]
        public string? MotDePasse { get; set; }

        /// <summary>
        /// Mot de passe de l'administrateur crypté!
        /// </summary>
        internal string MotDePasseCrypted => MyDES.Crypter(StringHelper.ToSecureString(MotDePasse, ""), Login!);
    }
}
