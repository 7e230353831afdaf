/*
 * Holds, as named constants, the string keys and names of the persistence namespace, plus one
 * minimum version. Most values are short identifiers, some French and some English, and several
 * pairs differ only by language, a letter or letter case. For these pairs, the value chosen
 * decides which text is matched. These are const fields, so C# copies each value into every
 * referencing assembly at compile time, and changing one means rebuilding those assemblies.
 * VersionGrayMinimale is static readonly instead, so it is read at run time. It is built from two
 * parts, and .NET ranks an undefined part below zero: 7.1 equals it, 7.1.0 is greater, and 7.0.9
 * is less.
 */
using System;

namespace MyKernel.BI.Persistance
{
    public static class ConstantePersistance
    {
        /// <summary>
        /// NAME holds the English key and NOM just below holds the French one; they are distinct
        /// strings, so text written under one is not found under the other.
        /// </summary>
        public const string NAME = "Name";
        public const string NOM = "Nom";
        public const string TYPE = "Type";
        /// <summary>
        /// IDENTIFIANT and Id differ only in letter case: an ordinal comparison tells them apart,
        /// while a case-insensitive one treats them as one key.
        /// </summary>
        public const string IDENTIFIANT = "ID";
        public const string Id = "Id";
        public const string ID_ITEM = "IdItem";
        public const string SID = "Sid";
        public const string ID_USER_LICENCE = "IdUserLicence";
        public const string KEY = "Key";
        public const string VALUE = "Value";
        public const string IS_VERROUILLED = "IsVerrouilled";
        /// <summary>
        /// Any text comparison sees the value, not the constant name; here a French name maps to an
        /// English key, as with several constants further down.
        /// </summary>
        public const string NIVEAU_HERITAGE = "HeritageLevel";
        public const string ID_VERSION = "IdVersion";
        public const string VERSION = "Version";
        public const string PARTIAL = "Partial";
        public const string IS_PRE_CHARGEMENT = "IsPreLoad";
        /// <summary>
        /// Unlike most mixed-case keys around it, this value is all capitals, so case-sensitive
        /// matching needs it written exactly so.
        /// </summary>
        public const string LOGIN = "LOGIN";
        public const string BASE = "Base";
        /// <summary>
        /// The two project keys differ by one letter, English and French spelling; each is a
        /// separate key and neither stands in for the other.
        /// </summary>
        public const string PROJET_PINK = "Project";
        public const string PROJET_GRAY = "Projet";
        public const string SERVEURS = "Servers";
        public const string SERVEUR = "Server";
        public const string DESCRIPTION = "Description";
        public const string INTERNATIONALISATION = "Internationalization";
        public const string TRANSLATION = "Translation";
        public const string TRANSLATIONS = "Translations";
        public const string ID_LANGUAGE = "IdLanguage";
        /// <summary>
        /// MODEL and MODELE below differ by one trailing letter, and NOM_MODEL and the typed model
        /// keys are further distinct strings.
        /// </summary>
        public const string MODEL = "Model";
        public const string NOM_MODEL = "ModelName";
        public const string MODELE = "Modele";
        public const string TEXT_MODEL = "TextModel";
        public const string EXCEL_MODEL = "ExcelModel";
        public const string CONSO_MODEL = "ConsoModel";
        public const string WEBSERVICE_MODEL = "WebServiceModel";
        public const string REST_MODEL = "RestModel";
        public const string IS_INCLURE_SOURCE_ETL_GRAY = "IsInclureSourceETL";
        public const string CHARGEMENT_ETL_GRAY = "IsChargement";
        public const string DUREE_DERNIER_ETL_REUSSI = "DureeLastSuccessfullETL";
        public const string DATE_DERNIERE_ENVOI = "DateLastSending";
        public const string ETL = "ETL";
        public const string FORMAT_TABLEAU_CROISEE = "FormatPivotTable";
        public const string FORMAT_LISTING = "FormatListing";
        public const string FORMAT_NAME = "FormatName";
        public const string DROIT = "Authorization";
        public const string COMPLEMENTMODELE = "AdditionalModel";
        /// <summary>
        /// Singular and plural forms are separate keys differing by a trailing s, as with
        /// TRANSLATION and TRANSLATIONS and the theme and palette keys further on.
        /// </summary>
        public const string COMPLEMENTMODELES = "AdditionalModels";

        public const string CHAMPSFAVORIS = "FavoriteFields";
        public const string CONFIGURATION = "Configuration";
        /// <summary>
        /// Unlike the surrounding keys, this value is a file name with an extension, so a path
        /// built from it carries the extension as written.
        /// </summary>
        public const string FICHIER_SOURCE_INFX = "Source.infx";
        public const string ASSISTANT_TRANSFO = "AssistantTransfo";
        public const string DOSSIER = "Dossier";
        public const string ITEM_CONNECTION = "Connection";
        public const string ITEM_CONNECTION_WEB_SERVICE = "ConnectionWebService";
        /// <summary>
        /// The four join keys start with a lower-case letter, as do the three rnp keys below; a
        /// case-sensitive match must keep that letter lower-case.
        /// </summary>
        public const string JOINTUREMRTABLE1 = "mrTable1";
        public const string JOINTUREMRTABLE2 = "mrTable2";
        public const string JOINTUREMRCHAMP1 = "mrChamp1";
        public const string JOINTUREMRCHAMP2 = "mrChamp2";
        public const string TABLE_CORRESPONDANCE = "TableCorrespondance";
        /// <summary>
        /// This and TABLE_CORRESPONDANCE are the same two words in English and French order; they
        /// never match each other.
        /// </summary>
        public const string CORRESPONDANCE_TABLE = "CorrespondenceTable";
        public const string TITREREPORT = "ReportTitle";
        public const string GARDANIA_LIEN_VIRTUEL_LIST = "GardaniaLienVirtuelList";
        public const string IS_DETAIL = "IsDetail";
        public const string ISEXECUTEWITHGRAPHIC = "IsExecuteWithGraph";
        public const string FORMULA_BY_NAME = "FormulaByName";

        public const string MASQUE = "Masque";
        public const string MASK = "Mask";
        public const string FIELD_MASK = "FieldMask";
        public const string RNP_LIGNE_VALEUR = "rnpLigneValeur";
        public const string RNP_COLONNE_VALEUR = "rnpColonneValeur";
        public const string RNP_VALEUR_FILTRE_RUPTURE = "rnpValeurFiltreRupture";
        public const string DISPLAY_MASKS = "DisplayMasks";
        /// <summary>
        /// CLE_RACINE holds Racine while ROOT holds Root, and ROOT_DASHBOARD_FILTER_ID a longer
        /// value starting with Root; all three are distinct keys.
        /// </summary>
        public const string CLE_RACINE = "Racine";

        public const string LIBELLE = "Libelle";
        public const string HEADER_VALUE = "HeaderValue";
        public const string HEADER_LABEL = "HeaderLabel";
        public const string TEXTE = "Texte";
        public const string VALUE1 = "Value1";
        /// <summary>
        /// VALUE1 and VALEUR1 are English and French forms of one name, kept as separate keys.
        /// </summary>
        public const string VALEUR1 = "Valeur1";
        public const string FIELD_LIAISON = "FieldLiaison";
        /// <summary>
        /// The total-position keys come in French and English pairs, Colonne and Column, Ligne and
        /// Row, SousTotal and SubTotal, plus the listing one alone.
        /// </summary>
        public const string POSITION_TOTAL_LISTING = "PositionTotalListing";
        public const string POSITION_SOUS_TOTAL = "PositionSousTotal";
        public const string POSITION_TOTAL_ROW = "PositionTotalRow";
        public const string POSITION_TOTAL_COLONNE = "PositionTotalColonne";
        public const string POSITION_TOTAL_COLUMN = "PositionTotalColumn";
        public const string POSITION_TOTAL_LIGNE = "PositionTotalLigne";
        public const string POSITION_SUB_TOTAL = "PositionSubTotal";
        public const string ROOT = "Root";
        public const string ROOT_DASHBOARD_FILTER_ID = "RootDashboard";
        public const string SOURCE = "Source";
        public const string TEXTEFORMULE = "TexteFormule";
        public const string FIXER_GRAY = "Fixer";
        public const string FOLDER = "Folder";
        public const string DOSSIERS = "Dossiers";
        public const string VALUES = "Values";
        /// <summary>
        /// The value spells Coeff with a doubled f, so text must use that spelling to match.
        /// </summary>
        public const string COEF_CHAMP_REPORT = "Coeff";
        public const string MODEL_MANAGMENT = "ModelManagment";

        public const string INFO_EXTENSION = "InfoExtension";
        public const string IS_COMMERCIAL_ITEM_KEY = "IsCommercialItem";
        public const string COMMERCIAL_PRODUCT_KEY = "CommercialProductKey";
        public const string NOM_EXTENSION = "ExtensionName";
        public const string COORDONNEES_CONTACT_EXTENSION = "ExtensionCoordonneesContact";
        public const string IS_EXPORTER_PARAMS_CONNEXION = "IsExporterParamsConnexion";
        public const string TYPE_EXPORT_EXTENSION = "TypeExport";

        /// <summary> Programmes journaliers </summary>
        public const string PROGRAMMES = "Tasks";

        /// <summary> Diffusions </summary>
        public const string DIFFUSIONS = "Diffusions";

        /// <summary> Distribution </summary>
        public const string DISTRIBUTION = "Distribution";

        /// <summary> DistributionSending </summary>
        public const string DIFFUSION_EXPEDITION = "DistributionSending";

        /// <summary> servers </summary>
        public const string SERVEURS_FTP_PINK = "FTPServers";
        /// <summary>
        /// Singular companion of SERVEURS_FTP_PINK, and distinct from SERVEUR, whose value lacks
        /// the FTP prefix.
        /// </summary>
        public const string SERVEUR_FTP_PINK = "FTPServer";

        /// <summary> Sender </summary>
        public const string SENDER = "Sender";
        public const string USER_SENDER = "UserSender";

        /// <summary> Creator </summary>
        public const string CREATOR = "Owner";
        /// <summary>
        /// The value starts from Owner, not Creator, matching CREATOR above.
        /// </summary>
        public const string USER_CREATOR = "UserOwner";

        /// <summary> Recipient </summary>
        public const string RECIPIENT_UTILISATEURS = "RecipientUsers";
        /// <summary>
        /// The bare plural, separate from the user and group recipient keys on either side.
        /// </summary>
        public const string RECIPIENTS = "Recipients";
        public const string RECIPIENT_GROUPES = "RecipientGroups";
        public const string ID_GROUPE = "IdGroup";

        public const string ID_ONE_DRIVE = "IdOneDrive";

        public const string TOKENS = "Tokens";

        /// <summary>
        /// The name speaks of a secondary server, but the value is the generic IsAlive key.
        /// </summary>
        public const string SERVEUR_SECONDAIRE_VIVANT = "IsAlive";

        /// <summary>
        /// Unlike the other values, this one is a display name with spaces and a hyphen rather than
        /// a compact key.
        /// </summary>
        public const string NOM_PROGRAMMATION_MAINTENANCE = "TelbeZaBE - Maintenance MySystem";

        /// <summary> Structure de la feuille </summary>
        public const string STRUCTURE_SHAPE = "ShapeStruct";
        /// <summary> Chemin du classeur </summary>
        public const string CHEMIN_CLASSEUR = "WorkbookPath";
        /// <summary> Nom de la feuille </summary>
        public const string NOM_FEUILLE = "SheetName";
        /// <summary> Adresse de la feuille </summary>
        public const string ADRESSE = "Address";
        /// <summary> Requete contenant un graphique </summary>
        public const string IS_GRAPHIQUE = "IsGraph";
        /// <summary> Resize les rangées ou colones du classeur </summary>
        public const string IS_REDIMENSIONNER = "IsResize";

        /// <summary>
        /// Each theme key joins the Theme prefix to a target; THEME and THEMES are the bare
        /// singular and plural forms.
        /// </summary>
        public const string DASHBOARDS = "Dashboards";
        public const string DASHBOARD = "Dashboard";
        public const string THEME_PROJET = "ThemeProject";
        public const string THEME_DASHBOARD = "ThemeDashboard";
        public const string THEME_CHART = "ThemeChart";
        public const string THEME_WATERFALL = "ThemeWaterfall";
        public const string THEME_REPORT = "ThemeReport";
        public const string THEME = "Theme";
        public const string THEMES = "Themes";

        public const string PALETTES_MANAGER = "PalettesManager";
        public const string PALETTE = "Palette";
        /// <summary>
        /// Same string as ID_PALETTE_TELBEZA below, so the two constants cannot be told apart in a
        /// saved file.
        /// </summary>
        public const string PALETTE_TELBEZA = "PaletteTelbeZa";
        public const string PALETTES = "Palettes";
        /// <summary>
        /// The value puts Id last, PaletteId, as IDENTIFIANT_COULEUR does for colours with ColorId.
        /// </summary>
        public const string ID_PALETTE = "PaletteId";
        public const string ORDRE_PALETTE = "PaletteOrder";
        public const string VARIATION_PALETTE = "PaletteVariation";
        public const string COULEUR_BOUTON_ACTION = "ActionButtonColor";
        public const string COULEUR_ICONE_DASHBOARD = "DashboardIconColor";
        /// <summary>
        /// Identical value to PALETTE_TELBEZA; changing one without the other makes them diverge.
        /// </summary>
        public const string ID_PALETTE_TELBEZA = "PaletteTelbeZa";
        public const string USE_PROJECT_PALETTE = "UseProjectPalette";

        public const string COULEUR = "Color";
        /// <summary>
        /// Shares the ColorChart stem with NUANCIER, prefixed with Selected.
        /// </summary>
        public const string COULEUR_NUANCIER = "SelectedColorChart";
        public const string COULEUR_THEME = "ThemeColor";
        public const string NUANCIER = "ColorChart";
        public const string IDENTIFIANT_COULEUR = "ColorId";

        /// <summary>
        /// These two values leave out the word Fichier that appears in the constant names.
        /// </summary>
        public const string TYPE_ACCES_FICHIER = "TypeAcces";
        public const string TYPE_STRUCTURE_FICHIER = "TypeStructure";

        /// <summary> Version minimale pour transformer gray en AyC </summary>
        public static readonly Version VersionGrayMinimale = new Version(7, 1);
    }
}
