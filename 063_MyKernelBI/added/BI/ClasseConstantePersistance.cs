using System;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés (et les quelques symboles) sous lesquels le projet persiste ses éléments. Les valeurs ne sont pas dans
    /// l'instantané : chaque clé vaut son nom, ce qui suffit à relire ce que ce code écrit, sauf celle qui nomme une
    /// donnée que le code ou l'attribut de sa propriété nomme aussi, dans le même groupe, d'une clé en clair : elle prend
    /// cette clé (la source d'un report, comme la modification par lot l'écrit, son drapeau multi-report et ses
    /// sous-reports, les clés d'un champ, d'un élément de projet, d'une table, le nom d'un modèle et la clé Gray de la
    /// valeur d'en-tête d'un format de liste).
    /// </summary>
    public static class ConstantePersistance
    {
        public const string IS_NIVEAU_HERITAGE = "IS_NIVEAU_HERITAGE";
        public const string Anti = "\\";
        public const string AntiTable = ".";
        public const string CLE_AND = "CLE_AND";
        public const string CLE_CHAMP_REPORT = "CLE_CHAMP_REPORT";
        public const string CLE_COLUMN_BREAKINGS = "CLE_COLUMN_BREAKINGS";
        public const string CLE_COLUMN_COLONNE = "CLE_COLUMN_COLONNE";
        public const string CLE_COLUMN_CUBE = "CLE_COLUMN_CUBE";
        public const string CLE_COLUMN_LABEL = "CLE_COLUMN_LABEL";
        public const string CLE_COLUMN_ROWS = "CLE_COLUMN_ROWS";
        public const string CLE_COLUMN_SUB_TOTAL = "CLE_COLUMN_SUB_TOTAL";
        public const string CLE_COLUMN_TOTAL = "CLE_COLUMN_TOTAL";
        public const string CLE_COLUMN_VALUE = "CLE_COLUMN_VALUE";
        public const string CLE_DOSSIER_PUBLIED = "Source";
        public const string CLE_DOSSIER_PUBLIED_BASE = "NomServeur";
        public const string CLE_FIELD_IDENTIFIANT = "CLE_FIELD_IDENTIFIANT";
        public const string CLE_FIELD_POSITION = "CLE_FIELD_POSITION";
        public const string CLE_FIELD_TYPE = "CLE_FIELD_TYPE";
        public const string CLE_FILTRE = "CLE_FILTRE";
        public const string CLE_FORMAT_NAME = "CLE_FORMAT_NAME";
        public const string CLE_FORMAT_PIVOT_TABLE = "CLE_FORMAT_PIVOT_TABLE";
        public const string CLE_GRADUATIONS = "CLE_GRADUATIONS";
        public const string CLE_GROUP_FILTERS = "CLE_GROUP_FILTERS";
        public const string CLE_GROUP_FILTERS_HAVING = "CLE_GROUP_FILTERS_HAVING";
        public const string CLE_IDENTIFIANT_MODELE = "IdModele";
        public const string CLE_INDIC_SUB_TOTAL_COLUMN = "CLE_INDIC_SUB_TOTAL_COLUMN";
        public const string CLE_INDIC_SUB_TOTAL_CROSSED = "CLE_INDIC_SUB_TOTAL_CROSSED";
        public const string CLE_INDIC_SUB_TOTAL_ROW = "CLE_INDIC_SUB_TOTAL_ROW";
        public const string CLE_INDIC_TOTAL_COLUMN = "CLE_INDIC_TOTAL_COLUMN";
        public const string CLE_INDIC_TOTAL_CROSSED = "CLE_INDIC_TOTAL_CROSSED";
        public const string CLE_INDIC_TOTAL_ROW = "CLE_INDIC_TOTAL_ROW";
        public const string CLE_INDIC_TOTAL_SUB_TOTAL_COLUMN = "CLE_INDIC_TOTAL_SUB_TOTAL_COLUMN";
        public const string CLE_INDIC_TOTAL_SUB_TOTAL_ROW = "CLE_INDIC_TOTAL_SUB_TOTAL_ROW";
        public const string CLE_INDIC_VALUE = "CLE_INDIC_VALUE";
        public const string CLE_IS_CONSOLIDATION = "CLE_IS_CONSOLIDATION";
        public const string CLE_IS_MULTI_REPORTS = "IsMultiReport";
        public const string CLE_LIST_DOSSIER_PARENT = "Dossier";
        public const string CLE_MULTI_REPORTS = "IsMultiReports";
        public const string CLE_NOM_ORIGNAL_MODELE = "NomModele";
        public const string CLE_NON_VALUE = "CLE_NON_VALUE";
        public const string CLE_OR = "CLE_OR";
        public const string CLE_OR_HAVING = "CLE_OR_HAVING";
        public const string CLE_PIVOT_TABLE_COLUMN_LABEL = "CLE_PIVOT_TABLE_COLUMN_LABEL";
        public const string CLE_PIVOT_TABLE_COLUMN_SUB_TOTAL = "CLE_PIVOT_TABLE_COLUMN_SUB_TOTAL";
        public const string CLE_PIVOT_TABLE_COLUMN_TOTAL = "CLE_PIVOT_TABLE_COLUMN_TOTAL";
        public const string CLE_PIVOT_TABLE_COLUMN_VALUE = "CLE_PIVOT_TABLE_COLUMN_VALUE";
        public const string CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_COLUMN = "CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_COLUMN";
        public const string CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_CROSSED = "CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_CROSSED";
        public const string CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_ROW = "CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_ROW";
        public const string CLE_PIVOT_TABLE_INDIC_TOTAL_COLUMN = "CLE_PIVOT_TABLE_INDIC_TOTAL_COLUMN";
        public const string CLE_PIVOT_TABLE_INDIC_TOTAL_CROSSED = "CLE_PIVOT_TABLE_INDIC_TOTAL_CROSSED";
        public const string CLE_PIVOT_TABLE_INDIC_TOTAL_ROW = "CLE_PIVOT_TABLE_INDIC_TOTAL_ROW";
        public const string CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_COLUMN = "CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_COLUMN";
        public const string CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_ROW = "CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_ROW";
        public const string CLE_PIVOT_TABLE_INDIC_VALUE = "CLE_PIVOT_TABLE_INDIC_VALUE";
        public const string CLE_PIVOT_TABLE_ROW_LABEL = "CLE_PIVOT_TABLE_ROW_LABEL";
        public const string CLE_PIVOT_TABLE_ROW_SUB_TOTAL = "CLE_PIVOT_TABLE_ROW_SUB_TOTAL";
        public const string CLE_PIVOT_TABLE_ROW_TOTAL = "CLE_PIVOT_TABLE_ROW_TOTAL";
        public const string CLE_PIVOT_TABLE_ROW_VALUE = "CLE_PIVOT_TABLE_ROW_VALUE";
        public const string CLE_PIVOT_TABLE_RUPTURE_LABEL = "CLE_PIVOT_TABLE_RUPTURE_LABEL";
        public const string CLE_PIVOT_TABLE_RUPTURE_VALUE = "CLE_PIVOT_TABLE_RUPTURE_VALUE";
        public const string CLE_PIVOT_TABLE_TITLE = "CLE_PIVOT_TABLE_TITLE";
        public const string CLE_RACINE = "CLE_RACINE";
        public const string CLE_REFERENCE_DB_VERSION = "CLE_REFERENCE_DB_VERSION";
        public const string CLE_ROW_LABEL = "CLE_ROW_LABEL";
        public const string CLE_ROW_SUB_TOTAL = "CLE_ROW_SUB_TOTAL";
        public const string CLE_ROW_TOTAL = "CLE_ROW_TOTAL";
        public const string CLE_ROW_VALUE = "CLE_ROW_VALUE";
        public const string CLE_RUPTURE_LABEL = "CLE_RUPTURE_LABEL";
        public const string CLE_RUPTURE_VALUE = "CLE_RUPTURE_VALUE";
        public const string CLE_SHEET_NAME = "CLE_SHEET_NAME";
        public const string CLE_SPARKLINE_COLUMN = "CLE_SPARKLINE_COLUMN";
        public const string CLE_SPARKLINE_LINE = "CLE_SPARKLINE_LINE";
        public const string CLE_STRUCTURE_REPORT = "CLE_STRUCTURE_REPORT";
        public const string CLE_SUB_REPORT = "Report";
        public const string CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE = "CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE";
        public const string CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE_NON = "CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE_NON";
        public const string CLE_UNSET = "CLE_UNSET";
        public const string CONDITION_SPARKLINE = "CONDITION_SPARKLINE";
        public const string ChargementBool = "ChargementBool";
        public const string ChargementDroit = "Authorization";
        public const string ChargementId = "ID";
        public const string ChargementVersion = "Version";
        public const string CleNomNMbreSizeTable = "Name";
        public const string CleNumeroCinq = "CleNumeroCinq";
        public const string CleNumeroSixSimple = "CleNumeroSixSimple";
        public const string CleSchemaSizeItem = "Schema";
        public const string DEFAULT_REPORT_FORMAT_NDQ = "DEFAULT_REPORT_FORMAT_NDQ";
        public const string NEW_FORMAT_COLONNE_LIBELLE = "NEW_FORMAT_COLONNE_LIBELLE";
        public const string NEW_FORMAT_COLONNE_SUB_TOTAL = "NEW_FORMAT_COLONNE_SUB_TOTAL";
        public const string NEW_FORMAT_COLONNE_TOTAL = "NEW_FORMAT_COLONNE_TOTAL";
        public const string NEW_FORMAT_COLONNE_VALEUR = "NEW_FORMAT_COLONNE_VALEUR";
        public const string NEW_FORMAT_INDIC_SUB_TOTAL_COLONNE = "NEW_FORMAT_INDIC_SUB_TOTAL_COLONNE";
        public const string NEW_FORMAT_INDIC_SUB_TOTAL_CROISE = "NEW_FORMAT_INDIC_SUB_TOTAL_CROISE";
        public const string NEW_FORMAT_INDIC_SUB_TOTAL_LIGNE = "NEW_FORMAT_INDIC_SUB_TOTAL_LIGNE";
        public const string NEW_FORMAT_INDIC_TOTAL_COLONNE = "NEW_FORMAT_INDIC_TOTAL_COLONNE";
        public const string NEW_FORMAT_INDIC_TOTAL_CROISE = "NEW_FORMAT_INDIC_TOTAL_CROISE";
        public const string NEW_FORMAT_INDIC_TOTAL_LIGNE = "NEW_FORMAT_INDIC_TOTAL_LIGNE";
        public const string NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_COLONNE = "NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_COLONNE";
        public const string NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_LIGNE = "NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_LIGNE";
        public const string NEW_FORMAT_INDIC_VALEUR = "NEW_FORMAT_INDIC_VALEUR";
        public const string NEW_FORMAT_LIBELLE_ENTETE = "NEW_FORMAT_LIBELLE_ENTETE";
        public const string NEW_FORMAT_LIGNE_LIBELLE = "NEW_FORMAT_LIGNE_LIBELLE";
        public const string NEW_FORMAT_LIGNE_SUB_TOTAL = "NEW_FORMAT_LIGNE_SUB_TOTAL";
        public const string NEW_FORMAT_LIGNE_TOTAL = "NEW_FORMAT_LIGNE_TOTAL";
        public const string NEW_FORMAT_LIGNE_VALEUR = "NEW_FORMAT_LIGNE_VALEUR";
        public const string NEW_FORMAT_SPARKLINE_COLONNE = "NEW_FORMAT_SPARKLINE_COLONNE";
        public const string NEW_FORMAT_SPARKLINE_LIGNE = "NEW_FORMAT_SPARKLINE_LIGNE";
        public const string NEW_FORMAT_TITRE = "NEW_FORMAT_TITRE";
        public const string NEW_FORMAT_VALEUR_ENTETE = "NEW_FORMAT_VALEUR_ENTETE";
        public const string NULL_MAISVIDER = "Name";
        public const string RACINE_DICO = "RACINE_DICO";
        public const string RNP_VALEUR_FILTRE_RUPTURE = "rnpValeurFiltreRupture";
        public const string ROOT = "ROOT";
        /// <summary>La version minimale des projets Gray n'est pas dans l'instantané : aucune version n'est refusée.</summary>
        public static readonly Version VersionGrayMinimale = new Version(0, 0);

        public static class Champ
        {
            public const string ACTION_NON_CONFORME = "QualityNotCompliantAction";
            public const string AGGREGATION = "Aggregation";
            public const string AGREGATION_GRAY = "Agregation";
            public const string BASE_DE_DONNEE_SANSMOI = "DataBasesWithoutMe";
            public const string CHAMP_REPORT_CALCULE_GRAY = "CHAMP_REPORT_CALCULE_GRAY";
            public const string CHAMP_SOURCE = "mrChampSource";
            public const string CHAMP_SOURCE_GRAY = "ChampSource";
            public const string DESCRIPTION = "Description";
            public const string GRAY_VALEUR_TRI = "GRAY_VALEUR_TRI";
            public const string INDEX_TRI = "IndexSort";
            public const string INDIC_TRIE_FIXE_GRAY = "INDIC_TRIE_FIXE_GRAY";
            public const string INDIC_TRIE_GRAY = "IndicTri";
            public const string IS_BLOB = "IsBlob";
            public const string IS_CHAMP_LIAISON = "IsLinkField";
            public const string IS_CLE_PRIMAIRE = "IsPrimaryKey";
            public const string IS_CLE_PRIMAIRE_GRAY = "IsClePrimaire";
            public const string IS_DANS_PLAGE = "QualityIsInRange";
            public const string IS_DATA_BASE_NAME = "IsDataBaseName";
            public const string IS_INDEX = "IsIndex";
            public const string IS_NOM_ORIGINE = "IsOriginName";
            public const string IS_TYPE_PERSONNALISE = "IsTypePersonnalised";
            public const string IS_TYPE_PERSO_GRAY = "IsTypePerso";
            public const string IS_UNIQUE = "QualityIsSingle";
            public const string LOCALISATION = "FieldGeolocation";
            public const string LOCALISATION_REFERENCE = "IdCustomFieldLocation";
            public const string MASQUE_AFFICHAGE = "FieldMask";
            public const string MASQUE_AFFICHAGE_DECIMAL = "MASQUE_AFFICHAGE_DECIMAL";
            public const string MASQUE_AFFICHAGE_ENTIER = "MASQUE_AFFICHAGE_ENTIER";
            public const string MASQUE_AFFICHAGE_GRAY = "MASQUE_AFFICHAGE_GRAY";
            public const string MASQUE_AFFICHAGE_GRAYNET = "MASQUE_AFFICHAGE_GRAYNET";
            public const string NOM_INDEX = "IndexName";
            public const string NOM_INDEX_GRAY = "NomIndex";
            public const string NOM_SQL_GRAY = "NomSQL";
            public const string NO_CALCUL = "NO_CALCUL";
            public const string NO_ORDRE = "NoOrdre";
            public const string OBSOLESCENCE = "Obsolescence";
            public const string ORIGINALDESCRIPTION = "DescriptionOrigin";
            public const string PAYS_LOCALISATION = "FieldCountryLocation";
            public const string PLAGE_CHAMP_ID = "QualityRangeFieldID";
            public const string PLAGE_MODELE_ID = "QualityRangeModelID";
            public const string QUALIFICATION = "QUALIFICATION";
            public const string QUALITE_FORMUALE = "QualityFormulaTextValidation";
            public const string QUALITE_GRAY = "Qualification";
            public const string QUALITE_SOURCE_PLAGE = "QualitySourceRange";
            /// <summary>La taille par défaut d'un champ (elle n'est pas écrite quand le champ la garde).</summary>
            public const int SIZE_DEFAULT = 50;
            public const string SOURCE_FIELD_ID = "SourceFieldId";
            public const string SOURCE_TABLE_ALIAS = "SourceTableAlias";
            public const string TABLE_SOURCE = "mrTableSource";
            public const string TAILLE_CHAMP = "TAILLE_CHAMP";
            public const string TEXT_FORMULA_GRAY = "TEXT_FORMULA_GRAY";
            public const string TRI = "TRI";
            public const string TRI_2 = "TRI_2";
            public const string TRI_GRAY = "TRI_GRAY";
            public const string TRI_GRAY_FIXE = "TRI_GRAY_FIXE";
            public const string TRI_PERSO = "TRI_PERSO";
            public const string TRI_POUR_BUILDER = "TRI_POUR_BUILDER";
            public const string TYPE_CALCUL = "FieldCalcul";
            public const string TYPE_CALCUL_CALCUL_INTERNE = "TYPE_CALCUL_CALCUL_INTERNE";
            public const string TYPE_CALCUL_CALCUL_SQL_GRAY = "TYPE_CALCUL_CALCUL_SQL_GRAY";
            public const string TYPE_CALCUL_CALCUL_TABLEUR = "TYPE_CALCUL_CALCUL_TABLEUR";
            public const string TYPE_CALCUL_GRAY = "Calcul";
            public const string TYPE_CHAMP_CALCUL_COLONNE_GRAY = "TYPE_CHAMP_CALCUL_COLONNE_GRAY";
            public const string TYPE_CHAMP_GRAY = "TypeChamp";
            public const string TYPE_DE_CHAMP = "FieldType";
            public const string TYPE_PERSONNALISE = "TypePersonnalised";
            public const string TYPE_PERSO_GRAY = "TypePerso";
            public const string VALEUR_DEFAUT_SI_NON_CONFORME = "QualityNotCompliantDefaultValue";
        }

        public static class ConstanteProjetInitialiseur
        {
            public const string STRINGCOMMANDETEXTSQL = "STRINGCOMMANDETEXTSQL";
            public const string STRINGINITIALISATIONPROJET = "STRINGINITIALISATIONPROJET";
        }

        public static class ConstanteProprieteCarteMonde
        {
            public const string STRINGSTYLEREPRESENTATIONCARTE = "STRINGSTYLEREPRESENTATIONCARTE";
        }

        public static class ConstanteReportBuilder
        {
            public const string STRINGINDEXTABSTRIPSELECTED = "STRINGINDEXTABSTRIPSELECTED";
            public const string STRINGVERIFICATIONLIGNELIMITE = "STRINGVERIFICATIONLIGNELIMITE";
        }

        public static class ConstanteReportCarteMonde
        {
            public const string STRINGFONDCARTE = "STRINGFONDCARTE";
            public const string STRINGMODEFINACCUEILLANT = "STRINGMODEFINACCUEILLANT";
        }

        public static class ConstanteSourceBase
        {
            public const string STRINGCHAINECONNEXION = "STRINGCHAINECONNEXION";
            public const string STRINGCHAINECONNEXIONAVECMOT = "STRINGCHAINECONNEXIONAVECMOT";
        }

        public static class ConstanteSourceWebService
        {
            public const string STRINGADRESSEBASE = "STRINGADRESSEBASE";
            public const string STRINGADRESSECOMPLEMENTQUERY = "STRINGADRESSECOMPLEMENTQUERY";
            public const string STRINGADRESSECOMPLEMENTSQL = "STRINGADRESSECOMPLEMENTSQL";
            public const string STRINGAUTHENTIFICATIONOUTLOOK365 = "STRINGAUTHENTIFICATIONOUTLOOK365";
            public const string STRINGINITIALISATION = "STRINGINITIALISATION";
        }

        public static class ElementRapport
        {
            public const string EST_AFFICHER_SANSVALEUR = "EST_AFFICHER_SANSVALEUR";
        }

        public static class Formule
        {
            public const string CONNEXIONNAME = "CONNEXIONNAME";
            public const string COUNTDISTINCT = "COUNTDISTINCT(";
            public const string CROCHETOUVRANT = "[";
            public const string CROCHETOUVRANTFERMANT = "]";
            public const string ESPACE = " ";
            public const string GRAY_TYPE_COLONNE = "GRAY_TYPE_COLONNE";
            public const string GRAY_TYPE_FORMULE = "GRAY_TYPE_FORMULE";
            public const string GRAY_TYPE_INTERNE = "GRAY_TYPE_INTERNE";
            public const string GUILLEMETAUTO = "\"";
            public const string GUILLEMETAUTOFERMANT = "\"";
            public const string PARENTHESE1FERMANTE = ")";
            public const string PARENTHESE1OUVRANTE = "(";
            public const string SI_COMPLEXE = "SI_COMPLEXE";
            public const string SQLCOUNTDISTINCT = "COUNT(DISTINCT";
            public const string SQLSUM = "SUM";
        }
    }
}
