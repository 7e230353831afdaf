namespace MyKernel.BI.BI
{
	/// <summary>
	/// Constantes appelées par MyKernel que le premier commit ne définit pas. Leurs valeurs ne sont pas dans le code
	/// (README) : les clés et noms de colonnes reprennent le nom de la constante.
	/// </summary>
	public static partial class Constante
	{
		public const string UNDERSCORE = "_";
		public const string SEPARATEUR_CSV = ";";
		public const string GUILLEMET = "\"";
		public const string GUILLEMET_DOUBLE = "\"\"";
		public const string LOCALHOST = "localhost";

		/// <summary>Caractères qui bornent un nom de variable dans une formule.</summary>
		public const string StringFormule = "+-*/()[]{},;:=<>&|!\"'";

		/// <summary>Séparateur entre table et champ ("Table.Champ", voir RegexHelper.RecupererTableEtNomChamp).</summary>
		public const string TableSeparateur = ".";
		public const string FormatDateCsv = "yyyy-MM-dd";
		public const string FormatDateTimeCsv = "yyyy-MM-dd HH:mm:ss";

		// Préfixes retirés des messages écrits dans les logs CSV.
		public const string DEBUT = "Debut";
		public const string TAG_FILTRE_COMMENTAIRE_DEBUT = "Commentaire";
		public const string COLONNE_CODE = "Code";

		// Clés de persistance (anciens noms).
		public const string NAME = "Name";
		public const string SQL_TEXT = "SQLText";
		public const string AUTOMATIC_SQL_TEXT = "AutomaticSQLText";
		public const string LibelleVersion = "Version";
		public const string Tous = "All";
		public const string Proprietaire = "Owner";

		public const string LibelleConnexionDatawarehouse = DATAWAREHOUSE;
		public const string IdentifiantLigneCommande = "CommandLine";

		// Fichiers de log CSV et leurs colonnes.
		public const string NOM_FICHIER_LOG_ETL = "LogETL.csv";
		public const string NOM_FICHIER_LOG_EXPEDITION = "LogDistribution.csv";
		public const string NOM_FICHIER_LOG_COMMANDE = "LogCommand.csv";
		public const string NOM_FICHIER_LOG_DATE = "Date";
		public const string NOM_FICHIER_LOG_TIME = "Time";
		public const string NOM_FICHIER_LOG_TIME_START = "TimeStart";
		public const string NOM_FICHIER_LOG_TIME_FIN = "TimeEnd";
		public const string NOM_FICHIER_LOG_DUREE = "Duration";
		public const string NOM_FICHIER_LOG_OK_ERROR = "OkError";
		public const string NOM_FICHIER_LOG_ERREUR = "Error";
		public const string NOM_FICHIER_LOG_DEBUT_ETL = "ETLStart";
		public const string NOM_FICHIER_LOG_DEBUT_EXPEDITION = "DistributionStart";
		public const string NOM_FICHIER_LOG_DEBUT_COMMANDE = "CommandStart";
		public const string NOM_FICHIER_LOG_LAUNCHER_ID = "LauncherId";
		public const string NOM_FICHIER_LOG_LAUNCHER_NAME = "LauncherName";
		public const string NOM_FICHIER_LOG_PROGRAM_ID = "ProgramId";
		public const string NOM_FICHIER_LOG_PROGRAM_NAME = "ProgramName";
		public const string NOM_FICHIER_LOG_SCHEDULE_ID = "ScheduleId";
		public const string NOM_FICHIER_LOG_SCHEDULE_NAME = "ScheduleName";
		public const string NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME = "ScheduleStartDateTime";
		public const string NOM_FICHIER_LOG_VERSION = "Version";
		public const string NOM_FICHIER_LOG_VERSION_CLIENT = "ClientVersion";
		public const string NOM_FICHIER_LOG_NOM_PROJET = "Project";
		public const string NOM_FICHIER_LOG_NOM_PRODUIT = "Product";
		public const string NOM_FICHIER_LOG_MACHINE = "Machine";
		public const string NOM_FICHIER_LOG_TYPE_MODELE = "ModelType";
		public const string NOM_FICHIER_LOG_MODELE = "Model";
		public const string NOM_FICHIER_LOG_UTILISATEUR = "User";
		public const string NOM_FICHIER_LOG_DIFFUSION = "Distribution";
		public const string NOM_FICHIER_LOG_DESTINATAIRE = "Recipient";
		public const string NOM_FICHIER_LOG_LISTE_DESTINATAIRES = "Recipients";
		public const string NOM_FICHIER_LOG_MODE_INSERTION = "InsertionMode";
		public const string NOM_FICHIER_LOG_NB_COLONNE = "ColumnCount";
		public const string NOM_FICHIER_LOG_NB_LIGNE = "RowCount";
		public const string NOM_FICHIER_LOG_NB_LIGNE_AJOUTED = "RowsAdded";
		public const string NOM_FICHIER_LOG_NB_LIGNE_ERROR = "RowsInError";
		public const string NOM_FICHIER_LOG_NB_LIGNE_MODIFIED = "RowsModified";
		public const string NOM_FICHIER_LOG_NB_LIGNE_SUPPRIMED = "RowsDeleted";
		public const string NOM_FICHIER_LOG_NB_LIGNE_WARNING = "RowsInWarning";
		public const string NOM_FICHIER_LOG_NOM_COMMANDE = "Command";
	}
}
