using System.IO;

namespace MyKernel.BI.PersistanceConfiguration.Classe
{
    /// <summary>
    /// Noms de dossiers, de fichiers, extensions et clés de la persistance de configuration.
    /// </summary>
    internal static class Constantes
    {
        internal const string ExtensionMKD = ".mkd";
        internal const string Extensionmpk = ".mpk";
        internal const string ExtensionMH = ".mh";
        internal const string ExtensionComplementMKD = ".cmkd";

        internal const string GroupeComplementMKD = "Complement";
        internal const string ClesSave = "Save";
        internal const string ClesDonnees = "Donnees";
        internal const string ClessourceNom = "SourceNom";
        internal const string ClePersistanceProjet = "Projet";
        internal const string ClePersistanceToken = "Token";
        internal const string ClePersistanceMyRecordLocalePath = "LocalePath";

        internal const string DossierMyRecord = "MyRecord";
        internal const string DossierPreferenceApplication = "Preferences";
        internal const string DossierTempMR = "MR";
        /// <summary>
        /// Placé entre le dossier des comptes et le nom du fichier d'authentification de la ligne de commande.
        /// </summary>
        internal static readonly string DossierCli = Path.DirectorySeparatorChar.ToString();

        internal const string FichierProjetLocal = "ProjetLocal";
        internal const string FichierToken = "Token";
        internal const string FichierAuthentificationCLI = "AuthentificationCli.mkd";
        internal const string FichierServeursComptes = "ServeursComptes.mkd";
        internal const string FichierServeursProjets = "ServeursProjets.mkd";
        internal const string FichierServeursLocaux = "ServeursLocaux.mkd";
        internal const string FichierFreemium = "Freemium.mkd";
        internal const string FichierWire = "Wire.mkd";
    }
}
