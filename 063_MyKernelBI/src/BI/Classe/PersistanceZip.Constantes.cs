using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;

// Noms d'entrées, extensions et clés de groupe de la persistance zip (ServicePersistanceMySystemZip) et de sa base
// (ServicePersistanceMySystemFichierBase). Les extensions reprennent celles que la base
// déclare (_EXTENSION_MODELECONF_XML, _EXTENSION_DISTRIBUTION_XML, ...) pour la même sorte de fichier ; une clé de
// groupe dont la valeur n'est pas dans l'instantané est son propre nom.
namespace MyKernel.BI.BI.Classe
{
    public sealed partial class ConfigurationMySystemLocal
    {
        // propriétés d'un item (connexion, modèle) et de la gestion des utilisateurs : _EXTENSION_USER_*
        public const string ExtensionFichierProprieteXML = ".infx";
        public const string ExtensionFichierProprieteBinaire = ".infb";
        public const string ExtensionFichierPropieteXMLTemp = ".h{0}infx";
        public const string ExtensionFichierPropieteBinaireTemp = ".h{0}infb";
        // propriétés d'un dossier : _EXTENSION_DOSSIER_*
        public const string ExtensionFichierProprieteDossierXML = ".dosx";
        public const string ExtensionFichierProprieteDossierBinaire = ".dosb";
        // fichiers de modèle : _EXTENSION_MODELE_*
        public const string ExtensionFichierModeleXML = ".mdlx";
        public const string ExtensionFichierModeleBinaire = ".mdlb";
        // fichiers placés à côté d'un fichier de modèle : ses droits, ses informations ETL (_EXTENSION_ETL_XML)
        public const string ExtensionFichierModeleDroit = ".droit";
        public const string ExtensionFichierInfoEtl = ".etlx";
        // tables de correspondance : _EXTENSION_CORRESPONDANCE_*
        public const string ExtencionFichierTableXML = ".corx";
        public const string ExtencionFichierTableBinaire = ".corb";
        // publications (diffusions) : _EXTENSION_DISTRIBUTION_*
        public const string ModelPropertyConfigurationFileNameExtension = ".dtbx";
        public const string ModelPropertyConfigurationFileNameExtension_Bin = ".dtbb";
        public const string ModelTempPropertyConfigurationFileNameExtension = ".h{0}dtbx";
        public const string ModelTempPropertyConfigurationFileNameExtension_Bin = ".h{0}dtbb";
        // ETL : _EXTENSION_ETL_*
        public const string ETLPropertyConfigurationFileNameExtension = ".etlx";
        public const string ETLPropertyConfigurationFileNameExtension_Bin = ".etlb";
        public const string ETLPropertyConfigurationFileNameExtension_Temp = ".h{0}etlx";
        public const string ETLPropertyConfigurationFileNameExtension_BinTemp = ".h{0}etlb";
        public const string ExtensionFichierExecutionEtlXML = ".etlxsnd";
        public const string ExtensionFichierExecutionEtlBinaire = ".etlbsnd";
        // programmations : _EXTENSION_PROGRAMMATION_*
        public const string ProgrammationPropertyConfigurationFileNameExtension = ".scdx";
        public const string ProgrammationPropertyConfigurationFileNameExtension_Bin = ".scdb";
        public const string ProgrammationPropertyConfigurationFileNameExtension_Temp = ".h{0}scdx";
        public const string ProgrammationPropertyConfigurationFileNameExtension_BinTemp = ".h{0}scdb";
        // attributs : _EXTENSION_ATTRIBUT_*
        public const string AttributPropertyConfigurationFileNameExtension = ".attrx";
        public const string AttributPropertyConfigurationFileNameExtension_Bin = ".attrb";
        public const string AttributPropertyConfigurationFileNameExtension_Temp = ".h{0}attrx";
        public const string AttributPropertyConfigurationFileNameExtension_BinTemp = ".h{0}attrb";
    }
}

namespace MyKernel.BI.Service.Persistance
{
    /// <summary>
    /// Extensions des fichiers d'un modèle et d'un tableau de bord dans l'archive (configuration et droits, par niveau
    /// d'héritage) et en-têtes (clés) des groupes que la persistance zip construit en lisant l'archive.
    /// </summary>
    internal static class VoStructure
    {
        // configuration d'un modèle : _EXTENSION_MODELECONF_*
        public const string ModelConfigurationFileNameExtension = ".mdlxconf";
        public const string ModelConfigurationFileNameExtension_Bin = ".mdlbconf";
        public const string ModelTempExtensionConfigurationNameExtension = ".h{0}mdlxconf";
        public const string ModelTempExtensionConfigurationNameExtension_Bin = ".h{0}mdlbconf";
        // droits d'un modèle
        public const string ModelDroitConfigurationFileNameExtension = ".mdlxdroit";
        public const string ModelDroitConfigurationFileNameExtension_Bin = ".mdlbdroit";
        public const string ModelDroitTempExtensionConfigurationNameExtension = ".h{0}mdlxdroit";
        public const string ModelDroitTempExtensionConfigurationNameExtension_Bin = ".h{0}mdlbdroit";
        // configuration d'un tableau de bord : _EXTENSION_DASHBOARDCONF_*
        public const string DashboardConfigurationFileNameExtension = ".dashxconf";
        public const string DashboardConfigurationFileNameExtension_Bin = ".dashbconf";
        public const string DashBoardTempExtensionConfigurationNameExtension = ".h{0}dashxconf";
        public const string DashBoardTempExtensionConfigurationNameExtension_Bin = ".h{0}dashbconf";
        // droits d'un tableau de bord
        public const string DashboardDroitConfigurationFileNameExtension = ".dashxdroit";
        public const string DashboardDroitConfigurationFileNameExtension_Bin = ".dashbdroit";
        public const string DashboardDroitTempExtensionConfigurationNameExtension = ".h{0}dashxdroit";
        public const string DashboardDroitTempExtensionConfigurationNameExtension_Bin = ".h{0}dashbdroit";

        public const string EnteteAttributSimpleXml = "Attribut";
        public const string EnteteConnexionSimpleXml = "Connexion";
        public const string EnteteDashboardIndexSimpleXml = "DashboardIndex";
        public const string EnteteDashboardSimpleXml = "Dashboard";
        public const string EnteteDossierSimpleXml = "Dossier";
        public const string EnteteDossiersSimpleXml = "Dossiers";
        public const string EnteteDroitsSimpleXml = "Droits";
        public const string EnteteEtlSimpleXml = "Etl";
        public const string EnteteFichierPublieSimpleXml = "FichierPublieSimple";
        public const string EnteteFichierPublieXml = "FichierPublie";
        public const string EnteteFichierPubliesSimpleXml = "FichierPublies";
        public const string EnteteModelFichierSimpleXml = "ModeleFichier";
        public const string EnteteModelSimpleXml = "ModeleSimple";
        public const string EnteteModelXml = "Modele";
        public const string EnteteNoeudDossierSimpleXml = "NoeudDossier";
        public const string EnteteNoeudsDossiersSimpleXml = "NoeudsDossiers";
        public const string EnteteProgrammationSimpleXml = "Programmation";
        public const string EnteteTablesCorrespondanceSimpleXml = "TablesCorrespondance";
        public const string FichierSimpleXml = "Fichiers";
    }

    /// <summary>
    /// Clés des valeurs que la persistance zip lit et écrit dans les groupes (leur valeur : leur propre nom).
    /// </summary>
    internal static class DataPrivateConst
    {
        public const string DataDirectoryBaseName = nameof(DataDirectoryBaseName);
        public const string ID_DATA_AUTORISATION = nameof(ID_DATA_AUTORISATION);
        public const string ID_DATA_AUTORISATIONS = nameof(ID_DATA_AUTORISATIONS);
        public const string ID_DATA_CONFIGURATION = nameof(ID_DATA_CONFIGURATION);
        public const string ID_DATA_IDENTIFIANT = nameof(ID_DATA_IDENTIFIANT);
        public const string ID_DATA_IS_TEMPLATE = nameof(ID_DATA_IS_TEMPLATE);
        public const string ID_DATA_LEGENDE = nameof(ID_DATA_LEGENDE);
        public const string ID_DATA_LIBELLE = nameof(ID_DATA_LIBELLE);
        public const string ID_DATA_NIVEAU_HERITAGE = nameof(ID_DATA_NIVEAU_HERITAGE);
        public const string ID_DATA_NOEUDS_DOSSIERS = nameof(ID_DATA_NOEUDS_DOSSIERS);
        public const string ID_DATA_NOM = "Name"; // la clé sous laquelle les items lisent leur nom (Dossier, ProgrammeEtl)
        public const string ID_DATA_NUMERO_HERITAGE = nameof(ID_DATA_NUMERO_HERITAGE);
        public const string ID_DATA_OBSOLESCENCE = nameof(ID_DATA_OBSOLESCENCE);
        public const string ID_DATA_PROBA_LANGUE_1 = nameof(ID_DATA_PROBA_LANGUE_1);
        public const string ID_DATA_PROBA_LANGUE_2 = nameof(ID_DATA_PROBA_LANGUE_2);
        public const string ID_DATA_TYPE = nameof(ID_DATA_TYPE);
        public const string VALUE_LIB_CHEMIN_DOSSIER_DONNEE = nameof(VALUE_LIB_CHEMIN_DOSSIER_DONNEE);
    }

    /// <summary>
    /// Balises de la sérialisation d'un item : sa configuration, ses propriétés, sa marque « maître ».
    /// </summary>
    internal static class ConstantSerialization
    {
        public const string BALISE_CONFIGURATION = "Configuration";
        public const string BALISE_PROPRIETES = "Proprietes";
        public const string BALISE_VALEUR_IS_MASTER = "IsMaster";
    }

    /// <summary>
    /// Le dossier des paramètres de l'utilisateur (classeurs) dans le dossier des modèles.
    /// </summary>
    internal static class DonneePersistanteAvecFichierXml
    {
        public const string DOSSIER_USER_PARAM = "UserParam";
    }

    /// <summary>
    /// Clé de la liste des items de projet (gestion des modèles).
    /// </summary>
    internal static class GroupePersistantItemProjet
    {
        public const string _GROUPE_ITEMPROJET = "ItemsProjet";
    }
}
