/*
 * Declares the configure-dw verb, which takes the project-connection options plus the details of a
 * Data Warehouse database: connection type, server, port, database name, user, password and
 * charset. Connection type, database name, user id and password are required by the parser.
 * Server, port and charset may be null.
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
    [Verb("configure-dw", HelpText = "Configurer le Data Warehouse")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ConfigurerDatawarehouse : CommandeProjetSansCheminFichierBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.ConfigureDatawarehouse; }

        #region Parameters CommandLine
        [Option("connection-type", Required = true, HelpText = "Type de connexion avec le serveur (construction du chaîne de connexion SGBD)")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string TypeConnexion { get; set; }


        [Option("server", Required = false, HelpText = "Nom du serveur sur lequel se trouve la base de donnée du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Serveur { get; set; }


        /// <summary>
        /// Kept as text, not int, so the parser accepts any value here unchecked.
        /// </summary>
        [Option("port", Required = false, HelpText = "Nom du compte sur le serveur du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Port { get; set; }


        [Option("database-name", Required = true, HelpText = "Nom de la base de donnée du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string NomBdd { get; set; }


        [Option("user-id", Required = true, HelpText = "Compte d'accès à la base du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? UserId { get; set; }


        [Option("db-password", Required = true, HelpText = "Mot de passe du compte d'accès à la base du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? MotDePasseBdd { get; set; }
        /// <summary>
        /// Computed on every read. MotDePasseBdd is converted to a SecureString and passed to
        /// MyDES.Crypter with the fixed string "Datawarehouse" as second argument, where the
        /// project password uses Login instead.
        /// </summary>
        internal string MotDePasseBddCrypted { get => MyDES.Crypter(MotDePasseBdd.ToSecureString(), "Datawarehouse"); }


        [Option("charset", Required = false, HelpText = "Jeu de caractère du Data Warehouse")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? Charset { get; set; }
        #endregion
    }
}
