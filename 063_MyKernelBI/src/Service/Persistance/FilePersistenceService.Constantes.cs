// Noms de fichiers, extensions et clés de la persistance dossier (FilePersistenceService).
// Les extensions reprennent celles de ServicePersistanceMySystemFichierBase pour la même sorte de fichier (ETL,
// programmation) ; un nom ou une clé dont la valeur n'est pas dans l'instantané est son propre nom.
namespace MyKernel.BI.Service.Persistance
{
    /// <summary>
    /// Extensions des définitions d'ETL (« fichier ») et de programmation (« simulation »), par niveau d'héritage
    /// ({0}), de leurs exécutions, et noms des journaux CSV de l'ancien format (Gray).
    /// </summary>
    internal static class GlobalPersistanceConstante
    {
        public const string CST_ExtensionXML = ".etlx";
        public const string CST_ExtensionBinaire = ".etlb";
        public const string CST_ExtensionXMLAvecIdPourServeur = ".h{0}etlx";
        public const string CST_ExtensionBinaireAvecIdPourServeur = ".h{0}etlb";
        public const string CST_ExtensionSimulationXml = ".scdx";
        public const string CST_ExtensionSimulationBinaire = ".scdb";
        public const string CST_ExtensionSimulationXmlAvecIdPourServeur = ".h{0}scdx";
        public const string CST_ExtensionSimulationBinaireAvecIdPourServeur = ".h{0}scdb";
        public const string CST_ExtensionInformationExecutionFichier = ".etlxsnd";
        public const string CST_ExtensionInformationExecutionXml = ".scdxsnd";
        public const string CST_NomFichierModele = nameof(CST_NomFichierModele);
        public const string CST_NomLogRapportErreurCSV_Gray = "RapportErreur.csv";
        public const string CST_NomDernierLogDeversementCSV_Gray = "DernierDeversement.csv";
        public const string CST_NomLogRapportErreurExpeditionCSV_Gray = "RapportErreurExpedition.csv";
        public const string CST_NomLogRapportExpeditionCSV_Gray = "RapportExpedition.csv";
    }

    /// <summary>
    /// Clés et valeurs des fichiers d'utilisateurs et de groupes.
    /// </summary>
    internal static class WordingService
    {
        public const string CleGroupeList_Utilisateur_Groupe = nameof(CleGroupeList_Utilisateur_Groupe);
        public const string GroupeNom_Certificat = nameof(GroupeNom_Certificat);
        public const string GroupeNom_Utilisateur_Groupe = nameof(GroupeNom_Utilisateur_Groupe);
        public const string ProprieteNom_Groupe_GroupePere = nameof(ProprieteNom_Groupe_GroupePere);
        public const string ProprieteNom_Groupe_Guid = nameof(ProprieteNom_Groupe_Guid);
        public const string ProprieteNom_Groupe_LOGIN = nameof(ProprieteNom_Groupe_LOGIN);
        public const string ProprieteNom_Pseudo = nameof(ProprieteNom_Pseudo);
        public const string ValeurVersion_Actuelle = nameof(ValeurVersion_Actuelle);
        public const string ValeurVersion_V1 = nameof(ValeurVersion_V1);
    }

    /// <summary>
    /// L'élément racine d'un fichier XML d'utilisateurs : un groupe ou un dictionnaire.
    /// </summary>
    internal enum WordingEnum
    {
        Groupe,
        Dico
    }

    /// <summary>
    /// Extensions des fichiers d'un tableau de bord (sa définition, sa forme JSON, leurs formes chiffrées, son index).
    /// </summary>
    internal static class ExtensionHelper
    {
        public const string mysy = ".mysy";
        public const string mysyenc = ".mysyenc";
        public const string mysyjso = ".mysyjso";
        public const string mysyjsoenc = ".mysyjsoenc";
        public const string mysyindex = ".mysyindex";
    }

    /// <summary>
    /// Clés des groupes d'une publication et de ses programmes.
    /// </summary>
    internal static class HelperNomTableConstante
    {
        public const string cst_ConfigurationEmailGrayJSON = nameof(cst_ConfigurationEmailGrayJSON);
        public const string cst_GroupeDico_Nom = nameof(cst_GroupeDico_Nom);
        public const string cst_GroupeList_Nom = nameof(cst_GroupeList_Nom);
        public const string cst_InformationExpedition = nameof(cst_InformationExpedition);
        public const string cst_NomDiff = nameof(cst_NomDiff);
        public const string cst_ParametresDiffusion = nameof(cst_ParametresDiffusion);
        public const string cst_Programme = nameof(cst_Programme);
    }

    /// <summary>
    /// Clés des groupes d'un tableau de bord.
    /// </summary>
    internal static class NomVariableHelper
    {
        public const string groupe = nameof(groupe);
        public const string dico = nameof(dico);
        public const string nom = nameof(nom);
        public const string dicJSO = nameof(dicJSO);
    }

    /// <summary>
    /// Extension des métadonnées d'une publication et clé du nom de son modèle JSON.
    /// </summary>
    internal static class MetadataNorravoHelper
    {
        public const string METADATA_EXTENSION = "metadata";
        public const string CLE_STOCKAGE_MODELE_JSON_VALEUR = nameof(CLE_STOCKAGE_MODELE_JSON_VALEUR);
    }

    /// <summary>
    /// Noms des étapes chronométrées du chargement d'un projet.
    /// </summary>
    internal static class OperationChronoHelper
    {
        public const string ChargementsDesFichiersProjetDuMyCloud = nameof(ChargementsDesFichiersProjetDuMyCloud);
        public const string ChargementDesDossiersPublies = nameof(ChargementDesDossiersPublies);
        public const string ChargementDesDataEtLexiques = nameof(ChargementDesDataEtLexiques);
        public const string ChargementPartielSansDataEtLexiques = nameof(ChargementPartielSansDataEtLexiques);
    }

    /// <summary>
    /// Préfixe du dossier de sauvegarde automatique d'un modèle (suivi du nom de sa persistance).
    /// </summary>
    internal static class DossierDonneeConfigurationFichier
    {
        public const string MODE_SAUVEGARDE_AUTOMATIQUE = "SauvegardeAutomatique_";
    }

    internal sealed partial class FilePersistenceService
    {
        // clés du groupe « personnalisable » d'un modèle et des tables de correspondance
        private const string CLE_STOCKAGE_MODELE = nameof(CLE_STOCKAGE_MODELE);
        private const string CLE_CHEMIN_DOSSIERCONFIG = nameof(CLE_CHEMIN_DOSSIERCONFIG);
        private const string CLE_CHEMIN_DOSSIER_MODELE = nameof(CLE_CHEMIN_DOSSIER_MODELE);
        private const string CLE_VERSION = nameof(CLE_VERSION);
        private const string CLE_IS_NEW_FORMAT_TABLE_CORRESPONDANCE = nameof(CLE_IS_NEW_FORMAT_TABLE_CORRESPONDANCE);
    }
}
