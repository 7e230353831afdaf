using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using Microsoft.Extensions.Caching.Memory;
using MyKernel.BI.Moteur.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using static MyTranslation.FW.Traduction;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Fournit des méthodes pour générer et gérer des fichiers de log pour les projets ETL, d'expédition et de commande.  
    /// Permet l'écriture centralisée des logs, la gestion des erreurs et l'accès aux historiques pour audit et supervision.
    /// </summary>
    public static partial class LogProjet
    {
        #region Propriétés

        // --- Noms des fichiers de log (constantes statiques) ---

        /// <summary>
        /// Nom du fichier CSV contenant les erreurs d'exécution des ETL (chargement de données).
        /// </summary>
        public const string NOM_FICHIER_LOG_ETL_ERROR = "LogETLError.csv";

        /// <summary>
        /// Nom du fichier CSV contenant les erreurs d'exécution des expéditions de fichiers.
        /// </summary>
        public const string NOM_FICHIER_LOG_EXPEDITION_ERROR = "LogExpeditionError.csv";

        /// <summary>
        /// Nom du fichier CSV contenant les erreurs d'exécution des commandes système ou applicatives.
        /// </summary>
        public const string NOM_FICHIER_LOG_COMMANDE_ERROR = "LogCommandError.csv";

        // --- Synchronisation ---

        /// <summary>
        /// Objet utilisé pour verrouiller les accès concurrents lors de l'écriture dans les fichiers de log.
        /// </summary>
        private static readonly Object m_file_lock = new Object();

        /// <summary>
        /// Cache mémoire des historiques de lancement lus depuis les fichiers de log.
        /// </summary>
        private static readonly IMemoryCache m_cache = new MemoryCache(new MemoryCacheOptions());

        #endregion Propriétés


        #region Méthodes

        #region Méthodes internes

        /// <summary>
        /// Retourne un entête CSV pour les logs ETL.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        internal static string GetEnteteLogETL(string separateur)
        {
            // Columns are listed in the same order as the values built in WriteEtlLogCsv. The
            // readers compare the first line of the file with this exact string, so adding,
            // removing or renaming a column makes every existing ETL log read as an invalid
            // journal version.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION, Constante.NOM_FICHIER_LOG_VERSION_CLIENT, Constante.NOM_FICHIER_LOG_MODELE,
                Constante.NOM_FICHIER_LOG_TYPE_MODELE, Constante.NOM_FICHIER_LOG_MODE_INSERTION,
                Constante.NOM_FICHIER_LOG_NB_LIGNE_AJOUTED, Constante.NOM_FICHIER_LOG_NB_LIGNE_MODIFIED, Constante.NOM_FICHIER_LOG_NB_LIGNE_SUPPRIMED,
                Constante.NOM_FICHIER_LOG_NB_LIGNE_ERROR, Constante.NOM_FICHIER_LOG_NB_LIGNE_WARNING, Constante.NOM_FICHIER_LOG_NB_COLONNE,
                Constante.NOM_FICHIER_LOG_DATE, Constante.NOM_FICHIER_LOG_TIME_START, Constante.NOM_FICHIER_LOG_TIME_FIN, Constante.NOM_FICHIER_LOG_DUREE,
                Constante.NOM_FICHIER_LOG_MACHINE, Constante.NOM_FICHIER_LOG_UTILISATEUR, Constante.NOM_FICHIER_LOG_NOM_PROJET, Constante.NOM_FICHIER_LOG_NOM_PRODUIT,
                Constante.NOM_FICHIER_LOG_OK_ERROR, Constante.NOM_FICHIER_LOG_DEBUT_ETL, Constante.NOM_FICHIER_LOG_LAUNCHER_ID, Constante.NOM_FICHIER_LOG_LAUNCHER_NAME,
                Constante.NOM_FICHIER_LOG_PROGRAM_ID, Constante.NOM_FICHIER_LOG_PROGRAM_NAME, Constante.NOM_FICHIER_LOG_SCHEDULE_ID, Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME
            });
        }

        /// <summary>
        /// Retourne un entête CSV pour les logs d'expédition.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        internal static string GetEnteteLogExpedition(string separateur)
        {
            // Must stay aligned, column for column, with the values built in
            // WriteExpeditionLogCsv. GetLaunchHistory and LogFileKey also rely on this exact
            // string to recognise a valid shipment log.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION, Constante.NOM_FICHIER_LOG_VERSION_CLIENT,
                Constante.NOM_FICHIER_LOG_DIFFUSION, Constante.NOM_FICHIER_LOG_TYPE_MODELE, Constante.NOM_FICHIER_LOG_DATE, Constante.NOM_FICHIER_LOG_TIME_START,
                Constante.NOM_FICHIER_LOG_TIME_FIN, Constante.NOM_FICHIER_LOG_DUREE, Constante.NOM_FICHIER_LOG_MACHINE, Constante.NOM_FICHIER_LOG_UTILISATEUR,
                Constante.NOM_FICHIER_LOG_NOM_PROJET, Constante.NOM_FICHIER_LOG_NOM_PRODUIT, Constante.NOM_FICHIER_LOG_OK_ERROR,
                Constante.NOM_FICHIER_LOG_DEBUT_EXPEDITION,
                Constante.NOM_FICHIER_LOG_LAUNCHER_ID, Constante.NOM_FICHIER_LOG_LAUNCHER_NAME, Constante.NOM_FICHIER_LOG_PROGRAM_ID,
                Constante.NOM_FICHIER_LOG_PROGRAM_NAME, Constante.NOM_FICHIER_LOG_SCHEDULE_ID, Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME, Constante.NOM_FICHIER_LOG_DESTINATAIRE
            });
        }

        /// <summary>
        /// Retourne un entête CSV pour les logs de commandes.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        private static string GetEnteteLogCommandeCSV(string separateur)
        {
            // Must match the value order in EcrireLogCommandCSV. Any change here makes existing
            // command logs fail the exact header comparison when they are read back.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION, Constante.NOM_FICHIER_LOG_VERSION_CLIENT,
                Constante.NOM_FICHIER_LOG_NOM_PRODUIT, Constante.NOM_FICHIER_LOG_DATE, Constante.NOM_FICHIER_LOG_TIME_START,
                Constante.NOM_FICHIER_LOG_TIME_FIN, Constante.NOM_FICHIER_LOG_DUREE, Constante.NOM_FICHIER_LOG_MACHINE, Constante.NOM_FICHIER_LOG_UTILISATEUR,
                Constante.NOM_FICHIER_LOG_NOM_PROJET, Constante.NOM_FICHIER_LOG_OK_ERROR,
                Constante.NOM_FICHIER_LOG_DEBUT_COMMANDE,
                Constante.NOM_FICHIER_LOG_LAUNCHER_ID, Constante.NOM_FICHIER_LOG_LAUNCHER_NAME, Constante.NOM_FICHIER_LOG_PROGRAM_ID,
                Constante.NOM_FICHIER_LOG_PROGRAM_NAME, Constante.NOM_FICHIER_LOG_SCHEDULE_ID, Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME
            });
        }

        /// <summary>
        /// Construit une ligne CSV : chaque valeur est encadrée par le délimiteur, le caractère d'échappement y est doublé.
        /// </summary>
        /// <param name="separateur">Séparateur CSV placé entre les valeurs</param>
        /// <param name="sep">Caractère doublé dans les valeurs</param>
        /// <param name="delim">Délimiteur encadrant chaque valeur</param>
        /// <param name="valeurs">Valeurs de la ligne</param>
        private static string GenererLigneCsv(string separateur, char sep, char delim, string[] valeurs)
        {
            // The capacity is only a sizing hint: total text length plus four characters per
            // value, for the two delimiters and a separator. For example, values "ab" and "c"
            // reserve 3 + 2*4 = 11 characters. Null values count as zero length.
            StringBuilder ligne = new StringBuilder(valeurs.Sum(x => x?.Length ?? 0) + valeurs.Length * 4);
            for (int i = 0; i < valeurs.Length; i++)
            {
                // The separator goes between values only, so a line of n values has n - 1
                // separators and none at the end.
                if (i != 0)
                {
                    ligne.Append(separateur);
                }

                // The escape character is doubled inside each value, so a literal '¤' in the data
                // cannot be taken for a column boundary when TraitementTexte.SplitInterne reads
                // the line back with the same '¤'.
                string valeur = StringHelper.Remplacer(valeurs[i], sep.ToString(), new string(sep, 2), StringComparison.OrdinalIgnoreCase);
                // When the escape character is not already the quote, quotes are doubled as well,
                // because every value is wrapped in the '"' delimiter.
                if (sep != '"')
                {
                    valeur = StringHelper.Remplacer(valeur, Constante.GUILLEMET, Constante.GUILLEMET_DOUBLE, StringComparison.OrdinalIgnoreCase);
                }

                // Every value is wrapped in the delimiter, including empty ones, so an empty count
                // is written as two delimiters and still takes up its own column.
                ligne.Append(delim);
                ligne.Append(valeur);
                ligne.Append(delim);
            }

            return ligne.ToString();
        }

        /// <summary>
        /// Découpe une ligne CSV en colonnes.
        /// </summary>
        private static List<string> GetColonnesCsv(string ligne)
        {
            // Reading must use the same separator, escape character and delimiter as
            // GenererLigneCsv; otherwise escaped characters are split or left doubled.
            return TraitementTexte.SplitInterne(ligne, Constante.SEPARATEUR_CSV, '¤', '"').ConvertAll(valeur => StringHelper.Remplacer(valeur, Constante.GUILLEMET_DOUBLE, Constante.GUILLEMET, StringComparison.OrdinalIgnoreCase));
        }

        #endregion Méthodes internes

        #region ETL

        /// <summary>
        /// Retourne l'entête du fichier log ETL erreur / problème.
        /// Utilise les constantes appropriées pour les noms de colonnes.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <returns>Entête du fichier log ETL erreur</returns>
        public static string GetEnteteLogETLErreur(string separateur)
        {
            // The reader of the error file looks up columns by these names, so the order must
            // match GenererLigneLogETLError. NB_LIGNE exists only in this ETL error header, and
            // LireLogErreur reads it only for the ETL type.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION,
                Constante.NOM_FICHIER_LOG_VERSION_CLIENT,
                Constante.NOM_FICHIER_LOG_NOM_PRODUIT,
                Constante.NOM_FICHIER_LOG_NOM_PROJET,
                Constante.NOM_FICHIER_LOG_MODELE,
                Constante.NOM_FICHIER_LOG_DATE,
                Constante.NOM_FICHIER_LOG_TIME,
                Constante.NOM_FICHIER_LOG_NB_LIGNE,
                Constante.NOM_FICHIER_LOG_TYPE_MODELE,
                Constante.NOM_FICHIER_LOG_ERREUR,
                Constante.NOM_FICHIER_LOG_DEBUT_ETL,
                Constante.NOM_FICHIER_LOG_LAUNCHER_ID,
                Constante.NOM_FICHIER_LOG_LAUNCHER_NAME,
                Constante.NOM_FICHIER_LOG_MACHINE,
                Constante.NOM_FICHIER_LOG_PROGRAM_ID,
                Constante.NOM_FICHIER_LOG_PROGRAM_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_ID,
                Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME
            });
        }

        /// <summary>
        /// Écrit une entrée de log d'exécution ETL dans le fichier de log ETL du dossier de supervision.
        /// Le fichier est créé s'il n'existe pas, sinon la ligne est ajoutée à la suite avec synchronisation par verrou.
        /// Les noms de colonnes utilisés sont issus des constantes globales pour garantir la cohérence de l'entête.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier où écrire le fichier de log.</param>
        /// <param name="log">Données de log à inscrire (les champs doivent correspondre à l'ordre des constantes).</param>
        /// <param name="isAvecBOM">Utilise le BOM pour l'encodage UTF8</param>
        internal static void WriteEtlLogCsv(string cheminMySystem, LogETLCSV log, bool isAvecBOM)
        {
            // The whole folder shares one static lock for every log file. Writes are therefore
            // serialised only within this process, not across processes.
            string cheminFichierLog = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_ETL);
            string separateur = Constante.SEPARATEUR_CSV;
            char DELIM = '"';
            char SEP = '¤';
            string[] nomParametre =
            {
                Editeur.VersionComplete,
                log.VersionClient,
                log.Modele,
                log.TypeModele,
                log.ModeInsertion,
                (log.NbLigneAjouted != -1? log.NbLigneAjouted.ToString(CultureInfo.InvariantCulture): string.Empty),
                (log.NbLigneModified != -1? log.NbLigneModified.ToString(CultureInfo.InvariantCulture): string.Empty),
                (log.NbLigneSupprimed != -1? log.NbLigneSupprimed.ToString(CultureInfo.InvariantCulture): string.Empty),
                (log.NbLigneErreur != 0? log.NbLigneErreur.ToString(CultureInfo.InvariantCulture): string.Empty),
                (log.NbLigneWarning != 0? log.NbLigneWarning.ToString(CultureInfo.InvariantCulture): string.Empty),
                (log.NbColonnes).ToString(CultureInfo.InvariantCulture),
                log.DebutETL.ToString(Constante.FormatDateCsv),
                log.DebutETL.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                log.FinETL.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                log.Duree.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                Dns.GetHostName(),
                GetNomUtilisateur(),
                log.NomProjet,
                log.NomProduit,
                log.IsErreur? EnumResultatLog.Error.GetEnumMemberValueCSV(): log.IsProbleme? EnumResultatLog.Problem.GetEnumMemberValueCSV(): EnumResultatLog.OK.GetEnumMemberValueCSV(),
                log.ETLStartDateTime.ToString(Constante.FormatDateTimeCsv),
                log.LauncherId,
                log.LauncherName,
                log.ProgramId,
                log.ProgramName,
                log.SchedulesId,
                log.SchedulesName,
                log.SchedulesStartDateTime.ToString(Constante.FormatDateTimeCsv)
            };
            // The line is built outside the lock, so the lock covers only the file access.
            string logCsv = GenererLigneCsv(separateur, SEP, DELIM, nomParametre);
            // The header is passed on every write, for the case where Journal.Ecrire has to create
            // the file.
            string entete = GetEnteteLogETL(Constante.SEPARATEUR_CSV);
            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        /// <summary>
        /// Génère une ligne de log pour une erreur ETL à partir d'un objet LogDetailErreur.
        /// Le message d'erreur est formaté pour le CSV (retours à la ligne et balises remplacés).
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <param name="log">Objet contenant les informations d'erreur</param>
        /// <returns>Chaîne de caractères formatée pour écriture dans LogETLError.csv</returns>
        public static string GenererLigneLogETLError(string separateur, LogDetailErreur log)
        {
            // Line breaks become underscores first, so the error message stays on one CSV record
            // and the whole log remains one record per line.
            string message_sans_point_virgule = StringHelper.ReplaceNewLine(log.Erreur, $"{Constante.UNDERSCORE}");
            // These replacements must run after the newline replacement, because they match the
            // underscore it produces. For example, a tag followed by a line break becomes the tag
            // plus "_", which then collapses to a single "_".
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.TAG_FILTRE_COMMENTAIRE_DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.COLONNE_CODE}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            char SEP = '¤';
            char DELIM = '"';

            // The value order must match GetEnteteLogETLErreur. LibelleErreur goes into the
            // TYPE_MODELE column, and LireLogErreur reads it back from that column as the error
            // label.
            return GenererLigneCsv(separateur, SEP, DELIM, new string[]
            {
                log.ServeurVersion,
                log.ClientVersion,
                log.Produit,
                log.NomProjet,
                log.NomObjet,
                log.Date,
                log.Time,
                log.NombreDeLigne,
                log.LibelleErreur,
                message_sans_point_virgule,
                log.StartDateTime,
                log.LauncherId,
                log.LauncherName,
                log.LauncherMachine,
                log.ProgramId,
                log.ProgramName,
                log.SchedulesId,
                log.SchedulesName,
                log.SchedulesStartDateTime
            });
        }

        /// <summary>
        /// Écrit une erreur ETL sous forme de ligne dans le fichier LogETLError.csv.
        /// Cette méthode sérialise et insère chaque information d'erreur de façon thread-safe.
        /// </summary>
        /// <param name="log">L'objet contenant le détail de l'erreur à journaliser</param>
        /// <param name="path">Le chemin du dossier où écrire le fichier de log</param>
        /// <param name="isAvecBOM">Utilise le BOM pour l'encodage UTF8</param>
        internal static void WriteEtlErrorLog(LogDetailErreur log, string path, bool isAvecBOM)
        {
            // Uses the same static lock as the run logs, so an error line and a run line are never
            // written at the same moment in this process.
            string cheminFichierLog = PathHelper.Combiner(path, NOM_FICHIER_LOG_ETL_ERROR);
            string logCsv = GenererLigneLogETLError(Constante.SEPARATEUR_CSV, log);
            string entete = GetEnteteLogETLErreur(Constante.SEPARATEUR_CSV);

            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        #endregion ETL


        #region Expedition

        /// <summary>
        /// Retourne l'entête du fichier log d'erreur d'expédition.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <returns>Entête du fichier log d'erreur d'expédition</returns>
        public static string GetEnteteLogExpeditionErreur(string separateur)
        {
            // Must match GenererLigneLogExpeditionError column for column. LISTE_DESTINATAIRES
            // exists only in this header, and LireLogErreur reads it only for Expedition.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION,
                Constante.NOM_FICHIER_LOG_VERSION_CLIENT,
                Constante.NOM_FICHIER_LOG_NOM_PRODUIT,
                Constante.NOM_FICHIER_LOG_NOM_PROJET,
                Constante.NOM_FICHIER_LOG_DIFFUSION,
                Constante.NOM_FICHIER_LOG_DATE,
                Constante.NOM_FICHIER_LOG_TIME,
                Constante.NOM_FICHIER_LOG_TYPE_MODELE,
                Constante.NOM_FICHIER_LOG_LISTE_DESTINATAIRES,
                Constante.NOM_FICHIER_LOG_ERREUR,
                Constante.NOM_FICHIER_LOG_DEBUT_EXPEDITION,
                Constante.NOM_FICHIER_LOG_LAUNCHER_ID,
                Constante.NOM_FICHIER_LOG_LAUNCHER_NAME,
                Constante.NOM_FICHIER_LOG_MACHINE,
                Constante.NOM_FICHIER_LOG_PROGRAM_ID,
                Constante.NOM_FICHIER_LOG_PROGRAM_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_ID,
                Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME
            });
        }

        /// <summary>
        /// Écrit une entrée de log d'exécution d'expédition dans le fichier de log d'expédition du dossier de supervision.
        /// Le fichier est créé s'il n'existe pas, sinon la ligne est ajoutée à la suite avec synchronisation par verrou.
        /// Les noms de colonnes utilisés sont issus des constantes globales pour garantir la cohérence de l'entête.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier où écrire le fichier de log.</param>
        /// <param name="log">Données de log à inscrire (les champs doivent correspondre à l'ordre des constantes).</param>
        /// <param name="isAvecBOM">Utilise le BOM pour l'encodage UTF8</param>
        internal static void WriteExpeditionLogCsv(string cheminMySystem, LogExpeditionCSV log, bool isAvecBOM)
        {
            string cheminFichierLog = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_EXPEDITION);
            string separateur = Constante.SEPARATEUR_CSV;
            char DELIM = '"';
            char SEP = '¤';
            string[] nomParametre =
            {
                Editeur.VersionComplete,
                log.VersionClient,
                log.Diffusion,
                log.TypeDiffusion,
                log.DebutExpedition.ToString(Constante.FormatDateCsv),
                log.DebutExpedition.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                log.FinExpedition.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                (log.FinExpedition - log.DebutExpedition).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                Dns.GetHostName(),
                GetNomUtilisateur(),
                log.NomProjet,
                log.NomProduit,
                log.IsErreur? EnumResultatLog.Error.GetEnumMemberValueCSV(): log.IsProbleme? EnumResultatLog.Problem.GetEnumMemberValueCSV(): EnumResultatLog.OK.GetEnumMemberValueCSV(),
                log.ExpeditionStartDateTime.ToString(Constante.FormatDateTimeCsv),
                log.LauncherId,
                log.LauncherName,
                log.ProgramId,
                log.ProgramName,
                log.SchedulesId,
                log.SchedulesName,
                log.SchedulesStartDateTime.ToString(Constante.FormatDateTimeCsv),
                log.Destinataires
            };
            string logCsv = GenererLigneCsv(separateur, SEP, DELIM, nomParametre);
            string entete = GetEnteteLogExpedition(Constante.SEPARATEUR_CSV);
            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        /// <summary>
        /// Génère une ligne de log pour une erreur d'expédition à partir d'un objet LogDetailErreur.
        /// Le message d'erreur est formaté pour le CSV (retours à la ligne et balises remplacés).
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <param name="log">Objet contenant les informations d'erreur</param>
        /// <returns>Chaîne de caractères formatée pour écriture dans LogExpeditionError.csv</returns>
        public static string GenererLigneLogExpeditionError(string separateur, LogDetailErreur log)
        {
            // The same sanitising sequence as the ETL error line: newlines are replaced first,
            // then the tag-plus-underscore sequences are collapsed.
            string message_sans_point_virgule = StringHelper.ReplaceNewLine(log.Erreur, $"{Constante.UNDERSCORE}");
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.TAG_FILTRE_COMMENTAIRE_DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);

            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.COLONNE_CODE}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            char SEP = '¤';
            char DELIM = '"';

            return GenererLigneCsv(separateur, SEP, DELIM, new string[]
            {
                log.ServeurVersion,
                log.ClientVersion,
                log.Produit,
                log.NomProjet,
                log.NomObjet,
                log.Date,
                log.Time,
                log.LibelleErreur,
                log.Destinataires,
                message_sans_point_virgule,
                log.StartDateTime,
                log.LauncherId,
                log.LauncherName,
                log.LauncherMachine,
                log.ProgramId,
                log.ProgramName,
                log.SchedulesId,
                log.SchedulesName,
                log.SchedulesStartDateTime
            });
        }

        /// <summary>
        /// Écrit une erreur unique (un rejet d'expédition individuel) dans le fichier LogExpeditionError.csv.
        /// Ce log est utilisé quand une expédition échoue globalement ou sur un élément spécifique.
        /// </summary>
        /// <param name="path">Le chemin du dossier où écrire le fichier de log</param>
        /// <param name="log">L'objet contenant le détail de l'erreur à journaliser</param>
        /// <param name="isAvecBOM">Utilise le BOM pour l'encodage UTF8</param>
        public static void EcrireLogExpeditionErrorCSV(string path, LogDetailErreur log, bool isAvecBOM)
        {
            string cheminFichierLog = PathHelper.Combiner(path, NOM_FICHIER_LOG_EXPEDITION_ERROR);
            string logCsv = GenererLigneLogExpeditionError(Constante.SEPARATEUR_CSV, log);
            string entete = GetEnteteLogExpeditionErreur(Constante.SEPARATEUR_CSV);

            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        #endregion Expedition


        #region Commande

        /// <summary>
        /// Retourne l'entête du fichier log d'erreur de commande.
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <returns>Entête du fichier log d'erreur de commande</returns>
        public static string GetEnteteLogCommandeErreur(string separateur)
        {
            // Must match GenererLigneLogCommandeError. NOM_COMMANDE is the object column that
            // GetErrorDetails uses for commands.
            return GenererLigneCsv(separateur, '¤', '"', new string[]
            {
                Constante.NOM_FICHIER_LOG_VERSION,
                Constante.NOM_FICHIER_LOG_VERSION_CLIENT,
                Constante.NOM_FICHIER_LOG_NOM_PRODUIT,
                Constante.NOM_FICHIER_LOG_NOM_PROJET,
                Constante.NOM_FICHIER_LOG_NOM_COMMANDE,
                Constante.NOM_FICHIER_LOG_DATE,
                Constante.NOM_FICHIER_LOG_TIME,
                Constante.NOM_FICHIER_LOG_TYPE_MODELE,
                Constante.NOM_FICHIER_LOG_ERREUR,
                Constante.NOM_FICHIER_LOG_DEBUT_COMMANDE,
                Constante.NOM_FICHIER_LOG_LAUNCHER_ID,
                Constante.NOM_FICHIER_LOG_LAUNCHER_NAME,
                Constante.NOM_FICHIER_LOG_MACHINE,
                Constante.NOM_FICHIER_LOG_PROGRAM_ID,
                Constante.NOM_FICHIER_LOG_PROGRAM_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_ID,
                Constante.NOM_FICHIER_LOG_SCHEDULE_NAME,
                Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME
            });
        }

        /// <summary>
        /// Écrit une entrée de log d'exécution de commande dans le fichier de log des commandes du dossier de supervision.
        /// Le fichier est créé s'il n'existe pas, sinon la ligne est ajoutée à la suite avec synchronisation par verrou.
        /// Les noms de colonnes utilisés sont issus des constantes globales pour garantir la cohérence de l'entête.
        /// </summary>
        public static void EcrireLogCommandCSV(string cheminMySystem, string nomProjet, bool isErreur, bool isProbleme, DateTime commandStartDateTime, string nomProduit, string launcherId, string launcherName, string programId, string programName, string schedulesId, string schedulesName, DateTime schedulesStartDateTime, string versionClient, bool isAvecBOM, DateTime debutCommande, DateTime finCommande)
        {
            string cheminFichierLog = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_COMMANDE);
            string separateur = Constante.SEPARATEUR_CSV;
            char DELIM = '"';
            char SEP = '¤';
            string[] nomParametre =
            {
                Editeur.VersionComplete,
                versionClient,
                nomProduit,
                debutCommande.ToString(Constante.FormatDateCsv),
                debutCommande.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                finCommande.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                (finCommande - debutCommande).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                Dns.GetHostName(),
                GetNomUtilisateur(),
                nomProjet,
                isErreur? EnumResultatLog.Error.GetEnumMemberValueCSV(): isProbleme? EnumResultatLog.Problem.GetEnumMemberValueCSV(): EnumResultatLog.OK.GetEnumMemberValueCSV(),
                commandStartDateTime.ToString(Constante.FormatDateTimeCsv),
                launcherId,
                launcherName,
                programId,
                programName,
                schedulesId,
                schedulesName,
                schedulesStartDateTime.ToString(Constante.FormatDateTimeCsv)
            };

            // The header is regenerated on every call and passed to Journal.Ecrire for the case
            // where the file does not exist yet.
            string logCsv = GenererLigneCsv(separateur, SEP, DELIM, nomParametre);
            string entete = GetEnteteLogCommandeCSV(Constante.SEPARATEUR_CSV);

            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        /// <summary>
        /// Génère une ligne de log pour une erreur de commande à partir d'un objet LogDetailErreur.
        /// Le message d'erreur est formaté pour le CSV (retours à la ligne et balises remplacés).
        /// </summary>
        /// <param name="separateur">Séparateur CSV</param>
        /// <param name="log">Objet contenant les informations d'erreur</param>
        /// <returns>Chaîne de caractères formatée pour écriture dans LogCommandError.csv</returns>
        public static string GenererLigneLogCommandeError(string separateur, LogDetailErreur log)
        {
            // Newlines are replaced before the tag sequences, for the same reason as in the ETL
            // error line.
            string message_sans_point_virgule = StringHelper.ReplaceNewLine(log.Erreur, $"{Constante.UNDERSCORE}");
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.TAG_FILTRE_COMMENTAIRE_DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);

            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.DEBUT}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            message_sans_point_virgule = StringHelper.Remplacer(message_sans_point_virgule, $"{Constante.COLONNE_CODE}{Constante.UNDERSCORE}", $"{Constante.UNDERSCORE}", StringComparison.OrdinalIgnoreCase);
            char SEP = '¤';
            char DELIM = '"';

            return GenererLigneCsv(separateur, SEP, DELIM, new string[]
            {
                log.ServeurVersion,
                log.ClientVersion,
                log.Produit,
                log.NomProjet,
                log.NomObjet,
                log.Date,
                log.Time,
                log.LibelleErreur,
                message_sans_point_virgule,
                log.StartDateTime,
                log.LauncherId,
                log.LauncherName,
                log.LauncherMachine,
                log.ProgramId,
                log.ProgramName,
                log.SchedulesId,
                log.SchedulesName,
                log.SchedulesStartDateTime
            });
        }

        /// <summary>
        /// Écrit une erreur de commande sous forme de ligne dans le fichier LogCommandError.csv.
        /// Cette méthode sérialise et insère chaque information d'erreur de façon thread-safe.
        /// </summary>
        /// <param name="log">L'objet contenant le détail de l'erreur à journaliser</param>
        /// <param name="path">Le chemin du dossier où écrire le fichier de log</param>
        /// <param name="isAvecBOM">Utilise le BOM pour l'encodage UTF8</param>
        public static void EcrireLogCommandErrorCSV(LogDetailErreur log, string path, bool isAvecBOM)
        {
            string cheminFichierLog = PathHelper.Combiner(path, NOM_FICHIER_LOG_COMMANDE_ERROR);
            string logCsv = GenererLigneLogCommandeError(Constante.SEPARATEUR_CSV, log);
            string entete = GetEnteteLogCommandeErreur(Constante.SEPARATEUR_CSV);

            lock (m_file_lock)
            {
                Journal.Ecrire(cheminFichierLog, logCsv, entete, true, isAvecBOM);
            }
        }

        #endregion Commande


        #region Recuperation des logs

        #region Méthodes internes

        /// <summary>
        /// The key combines the folder and the log type, so two folders or two types never share a
        /// cached history.
        /// </summary>
        private static string GetCacheKeyLogHistorique(string cheminMySystem, EnumTypeLog typeLog)
        {
            return $"{nameof(LogHistoriqueLancement)}-{cheminMySystem}-{typeLog}";
        }

        /// <summary>
        /// Lit (avec mise en cache de deux minutes) l'historique brut du fichier de log du type demandé.
        /// </summary>
        /// <param name="cheminMySystem">Chemin vers le dossier où chercher le fichier de log</param>
        /// <param name="typeLog">Type de log recherché</param>
        /// <returns>
        /// La liste des logs lus ; une liste vide si le fichier n'existe pas ; ou une erreur exploitable
        /// </returns>
        private static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetLogHistoriquePrincipalAsync(string cheminMySystem, EnumTypeLog typeLog)
        {
            RetourAvecErreur<List<LogHistoriqueLancement>> retour;
            // A per-key async lock makes concurrent callers with a cache miss wait for one
            // another, so the file is read only once per expiry.
            string key = GetCacheKeyLogHistorique(cheminMySystem, typeLog);
            await using (KeyLockerAsync<string>? locker = await KeyLockerAsync.LockAsync(key))
            {
                retour = await m_cache.GetOrCreateAsync(key, async entry =>
                {
                    // The entry expires two minutes after creation, whatever happens to the file.
                    // New lines, or a file created after a miss, show up only once it expires.
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(2d);
                    RetourAvecErreur<List<LogHistoriqueLancement>> resultat;
                    // A missing file is not treated as an error: it is cached as an empty list for
                    // the same two minutes.
                    RetourAvecErreur<LogFileKey> result = GetPathLogTypeLog(cheminMySystem, typeLog);
                    if (result.TryGetRetour(out LogFileKey log))
                    {
                        // Whatever comes back is cached, including a read error or the
                        // invalid-header placeholder, until the entry expires.
                        resultat = await GetLogHistoriqueInterneAsync(log);
                    }
                    else
                    {
                        resultat = new List<LogHistoriqueLancement>();
                    }

                    return resultat;
                });
            }

            return retour;
        }

        /// <summary>
        /// Récupère la description du fichier associé à un type de log et à un dossier cible.
        /// Informe sur l'existence du fichier.
        /// </summary>
        private static RetourAvecErreur<LogFileKey> GetPathLogTypeLog(string cheminMySystem, EnumTypeLog typeLog)
        {
            // LogFileKey.Create picks the file name, the expected header and the type-specific
            // columns for the folder and type.
            LogFileKey pathLog = LogFileKey.Create(cheminMySystem, typeLog);
            if (!FileHelper.IsFichierExiste(pathLog.NomFichier))
            {
                return new RetourAvecErreur<LogFileKey>(string.Format(rs_Fichier0NonTrouved, pathLog.NomFichier), null);
            }

            return pathLog;
        }

        /// <summary>
        /// Lit (avec mise en cache de deux minutes) l'historique du type demandé, trié par date décroissante
        /// et débarrassé des doublons.
        /// </summary>
        private static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetLogHistoriqueDistinctAsync(string cheminMySystem, EnumTypeLog typeLog)
        {
            // The extra prefix gives this key a different value from the one
            // GetLogHistoriquePrincipalAsync uses. That keeps the two caches apart and lets this
            // method await the other while it still holds its own key lock.
            string key = string.Concat($"{nameof(LogHistoriqueLancement)}-", GetCacheKeyLogHistorique(cheminMySystem, typeLog));
            await using (KeyLockerAsync<string>? locker = await KeyLockerAsync.LockAsync(key))
            {
                return await m_cache.GetOrCreateAsync(key, async entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(2d);
                    RetourAvecErreur<List<LogHistoriqueLancement>> retourFiltre = await GetLogHistoriquePrincipalAsync(cheminMySystem, typeLog);
                    if (!retourFiltre.TryGetRetour(out List<LogHistoriqueLancement> liste))
                    {
                        // A failed read is returned as is, and cached under this key too.
                        return retourFiltre;
                    }

                    // The list is sorted newest first before Distinct, because Distinct keeps the
                    // first element of each set of equal elements, so the most recent entry is the
                    // one kept.
                    liste = liste.OrderByDescending(x => x.ETLStartDateTime).ToList();
                    List<LogHistoriqueLancement> listeDistincte = liste.Distinct(new ComparerLogHistoriqueLancement(false, false)).ToList();
                    // The second comparer groups entries more broadly than the first. A difference
                    // in count means some entries that are distinct under the first comparer still
                    // collide under the second.
                    List<LogHistoriqueLancement> listeDistincteDistincte = listeDistincte.Distinct(new ComparerLogHistoriqueLancement(true, false)).ToList();
                    if (listeDistincte.Count != listeDistincteDistincte.Count)
                    {
                        // These are the entries that the second Distinct dropped.
                        List<LogHistoriqueLancement> doubles = listeDistincte.Except(listeDistincteDistincte, new ComparerLogHistoriqueLancement(false, false)).ToList();
                        ComparerLogHistoriqueLancement comparer = new ComparerLogHistoriqueLancement(true, false);
                        // Every entry equal to a dropped one under the second comparer is removed,
                        // including the one Distinct kept. An entry that collides in this way
                        // therefore disappears entirely instead of being kept once.
                        listeDistincte.RemoveAll(x => doubles.Any(d => comparer.Equals(d, x)));
                    }

                    // The list is sorted again so the result is newest first, whatever order the
                    // removal left.
                    return RetourAvecErreurHelper.Create(listeDistincte.OrderByDescending(x => x.ETLStartDateTime).ToList());
                });
            }
        }

        /// <summary>
        /// Lit de façon asynchrone l'historique du type demandé, filtré si besoin sur un identifiant
        /// (lanceur, programme ou planification).
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier de log</param>
        /// <param name="typeLog">Type de log (ETL, Expédition, Commande)</param>
        /// <param name="filtreId">Identifiant recherché ; aucun filtre s'il est vide</param>
        internal static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetFilteredLaunchHistoryAsync(string cheminMySystem, EnumTypeLog typeLog, string? filtreId)
        {
            RetourAvecErreur<List<LogHistoriqueLancement>> retourFiltre = await GetLogHistoriqueDistinctAsync(cheminMySystem, typeLog);
            // A null, empty or whitespace-only id means no filter. A failure is passed on as is.
            if (string.IsNullOrWhiteSpace(filtreId) || !retourFiltre.TryGetRetour(out List<LogHistoriqueLancement> logs))
            {
                return retourFiltre;
            }

            // An entry matches when the id equals, with an ordinal comparison, its launcher,
            // program or schedule id.
            return logs.Where(x => IsIdCorrespondant(x, filtreId)).ToList();
        }

        /// <summary>
        /// Lit de façon asynchrone le fichier de log décrit et retourne toutes ses entrées.
        /// </summary>
        /// <param name="pathLog">Nom du fichier, entête attendu et colonnes propres au type de log</param>
        /// <returns>
        /// La liste des logs historiques ; ou une erreur d'existence ou de format
        /// </returns>
        private static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetLogHistoriqueInterneAsync(LogFileKey pathLog)
        {
            try
            {
                List<LogHistoriqueLancement> logs = new List<LogHistoriqueLancement>();
                using StreamReader reader = new StreamReader(new FileStream(pathLog.NomFichier, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8);
                string? entete = await reader.ReadLineAsync();
                // An empty file gives a null first line, which also fails this comparison and
                // yields the placeholder entry.
                if (entete != pathLog.EnteteAttendu)
                {
                    // The placeholder entry is returned along with the error, so the screen still
                    // has a row to show the problem on.
                    logs.Add(LogHistoriqueLancement.GetLogHistoriqueLancementPourErreur(pathLog.TypeLog));
                    RetourAvecErreur<List<LogHistoriqueLancement>> tmp = RetourAvecErreurHelper.CreateAvecErreur(logs, null, null);
                    return tmp;
                }

                List<string> cols = GetColonnesCsv(entete);
                // If the header repeats a column name, building the index throws, and the catch
                // below turns that into an open-file error.
                Dictionary<string, int> index = GetIndexColonnesCsv(cols);
                while (!reader.EndOfStream)
                {
                    string? ligne = await reader.ReadLineAsync();

                    cols = GetColonnesCsv(ligne);
                    // Indexing the dictionary throws if the header lacks one of these columns;
                    // that is caught below. ElementAtOrDefault gives null for a line shorter than
                    // the header instead of throwing.
                    string? version = cols.ElementAtOrDefault(index[pathLog.ColonneVersion]);
                    string? duree = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_DUREE]);
                    string? result = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_OK_ERROR]);
                    string? startDateTime = cols.ElementAtOrDefault(index[pathLog.ColonneDateDebut]);
                    string? asLauncherId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_ID]);
                    string? asLauncherName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_NAME]);
                    string? asProgramId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_ID]);
                    string? asProgramName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_NAME]);
                    string? asScheduleId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_ID]);
                    string? asScheduleName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_NAME]);
                    string? asScheduleStartDateTime = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME]);
                    string? date = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_DATE]);
                    string? timeStart = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TIME_START]);
                    string? timeFin = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TIME_FIN]);

                    // The result text is turned into EnumResultatLog, using the same CSV values
                    // the writers produce.
                    logs.Add(new LogHistoriqueLancement(version, pathLog.TypeLog, startDateTime, duree, result.GetEnum<EnumResultatLog>(), asLauncherId, asLauncherName, asProgramId, asProgramName, asScheduleId, asScheduleName, asScheduleStartDateTime, date, timeStart, timeFin));
                }

                return logs;
            }
            catch (Exception ex)
            {
                // Any failure while reading, whether I/O, a missing column or a duplicate header,
                // is reported as the file not being openable.
                return new RetourAvecErreur<List<LogHistoriqueLancement>>(ex, true, string.Format(rs_ImpossibleOuvrirFichier, pathLog.NomFichier));
            }
        }

        /// <summary>
        /// Lit de façon synchrone un fichier de log du type donné, filtré si besoin sur l'identifiant de planification.
        /// </summary>
        /// <param name="typeLog">Type de log lu</param>
        /// <param name="colonneDebut">Colonne de la date de début propre au type de log</param>
        /// <param name="filtreScheduleId">Identifiant de planification recherché ; aucun filtre s'il est nul</param>
        /// <param name="cheminFichier">Chemin du fichier de log</param>
        /// <param name="enteteAttendu">Entête attendu du fichier</param>
        private static RetourAvecErreur<List<LogHistoriqueLancement>> LireLogHistorique(EnumTypeLog typeLog, string colonneDebut, string? filtreScheduleId, string cheminFichier, string enteteAttendu)
        {
            try
            {
                List<LogHistoriqueLancement> logs = new List<LogHistoriqueLancement>();
                // This reader opens the file with the default sharing. Callers hold m_file_lock,
                // so no write from this process runs at the same time.
                using (StreamReader reader = new StreamReader(cheminFichier, Encoding.UTF8))
                {
                    string? entete = reader.ReadLine();
                    if (entete != enteteAttendu)
                    {
                        string invalide = rs_VersionJournalInvalide;
                        // The placeholder fills every text field with the invalid-version message
                        // and marks the result as Error.
                        logs.Add(new LogHistoriqueLancement(invalide, typeLog, invalide, invalide, EnumResultatLog.Error, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide));
                        return RetourAvecErreurHelper.CreateAvecErreur(logs, null, null);
                    }

                    Dictionary<string, int> index = GetIndexColonnesCsv(GetColonnesCsv(entete));
                    while (!reader.EndOfStream)
                    {
                        List<string> cols = GetColonnesCsv(reader.ReadLine());
                        string? duree = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_DUREE]);
                        string? result = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_OK_ERROR]);
                        string? startDateTime = cols.ElementAtOrDefault(index[colonneDebut]);
                        string? launcherId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_ID]);
                        string? launcherName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_NAME]);
                        string? programId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_ID]);
                        string? programName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_NAME]);
                        string? scheduleId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_ID]);
                        string? scheduleName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_NAME]);
                        string? scheduleStartDateTime = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME]);
                        string? date = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_DATE]);
                        string? timeStart = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TIME_START]);
                        string? timeFin = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TIME_FIN]);
                        // Null means no filter. An empty string is an actual filter and matches
                        // only rows whose schedule id is empty.
                        if (filtreScheduleId == null || filtreScheduleId == scheduleId)
                        {
                            // The version is left empty here, unlike in
                            // GetLogHistoriqueInterneAsync.
                            logs.Add(new LogHistoriqueLancement(string.Empty, typeLog, startDateTime, duree, result.GetEnum<EnumResultatLog>(), launcherId, launcherName, programId, programName, scheduleId, scheduleName, scheduleStartDateTime, date, timeStart, timeFin));
                        }
                    }
                }

                return logs;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<List<LogHistoriqueLancement>>(ex, true, string.Format(rs_ImpossibleOuvrirFichier, cheminFichier));
            }
        }

        /// <summary>
        /// Lit le fichier d'erreurs du type demandé et retourne les erreurs correspondant aux filtres.
        /// </summary>
        private static RetourAvecErreur<List<LogDetailErreur>> LireLogErreur(EnumTypeLog typeLog, string? filtreDate, string? filtreId, string? filtreNomObjet, string cheminFichier, string enteteAttendu, string colonneObjet, string colonneDebut)
        {
            try
            {
                List<LogDetailErreur> erreurs = new List<LogDetailErreur>();
                using (StreamReader reader = new StreamReader(cheminFichier, Encoding.UTF8))
                {
                    string? entete = reader.ReadLine();
                    if (entete != enteteAttendu)
                    {
                        string invalide = rs_VersionJournalInvalide;
                        erreurs.Add(new LogDetailErreur(invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide, invalide));
                        // Unlike the history readers, the placeholder built above is not returned.
                        // The caller gets only the parsing error message.
                        return new RetourAvecErreur<List<LogDetailErreur>>(string.Format(rs_MessageErreurParsingETLError, Editeur.GetNomProduit(EnumProduit.Kernel, true, EnumGamme.Standard)), null);
                    }

                    List<string> cols = GetColonnesCsv(entete);
                    Dictionary<string, int> index = GetIndexColonnesCsv(cols);
                    while (!reader.EndOfStream)
                    {
                        cols = GetColonnesCsv(reader.ReadLine());
                        string? serveurVersion = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_VERSION]);
                        string? clientVersion = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_VERSION_CLIENT]);
                        string? produit = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_NOM_PRODUIT]);
                        string? nomProjet = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_NOM_PROJET]);
                        string? nomObjet = cols.ElementAtOrDefault(index[colonneObjet]);
                        string? date = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_DATE]);
                        string? time = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TIME]);
                        // Only the ETL error header has a row-count column; for the other types,
                        // looking it up would throw KeyNotFoundException.
                        string? nombreDeLigne = typeLog == EnumTypeLog.ETL ? cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_NB_LIGNE]) : string.Empty;
                        string? libelleErreur = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_TYPE_MODELE]);
                        string? destinataires = string.Empty;
                        // Only the shipment error header has a recipients column.
                        if (EnumTypeLog.Expedition == typeLog)
                        {
                            destinataires = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LISTE_DESTINATAIRES]);
                        }

                        string? erreur = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_ERREUR]);
                        string? startDateTime = cols.ElementAtOrDefault(index[colonneDebut]);
                        string? launcherId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_ID]);
                        string? launcherName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_LAUNCHER_NAME]);
                        string? launcherMachine = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_MACHINE]);
                        string? programId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_ID]);
                        string? programName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_PROGRAM_NAME]);
                        string? schedulesId = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_ID]);
                        string? schedulesName = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_NAME]);
                        string? schedulesStartDateTime = cols.ElementAtOrDefault(index[Constante.NOM_FICHIER_LOG_SCHEDULE_START_DATE_TIME]);
                        // A null date or object name makes every line fail this test, so the
                        // result is an empty list. The date matches either the run start or the
                        // schedule start, and the name matches either the object or the program
                        // name.
                        if (filtreDate != null && filtreNomObjet != null
                            && (filtreDate.Equals(startDateTime, StringComparison.Ordinal) || filtreDate.Equals(schedulesStartDateTime, StringComparison.Ordinal))
                            && (filtreNomObjet.Equals(nomObjet, StringComparison.Ordinal) || filtreNomObjet.Equals(programName, StringComparison.Ordinal))
                            && (filtreId == null || filtreId == launcherId || filtreId == programId))
                        {
                            erreurs.Add(new LogDetailErreur(serveurVersion, clientVersion, produit, nomProjet, nomObjet, date, time, nombreDeLigne, destinataires, erreur, libelleErreur, startDateTime, launcherId, launcherName, launcherMachine, programId, programName, schedulesId, schedulesName, schedulesStartDateTime));
                        }
                    }
                }

                return RetourAvecErreurHelper.Create(erreurs);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<List<LogDetailErreur>>(ex, true, string.Format(rs_ImpossibleOuvrirFichier, cheminFichier));
            }
        }

        #endregion Méthodes internes

        /// <summary>
        /// Lit en arrière-plan l'historique de lancement de tous les types de log.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier de log</param>
        /// <param name="filtreScheduleId">Identifiant de planification recherché ; aucun filtre s'il est nul</param>
        internal static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoryInBackgroundAsync(string cheminMySystem, string? filtreScheduleId)
        {
            // Task.Run moves the synchronous file reads and the lock wait off the caller's thread.
            return await Task.Run(() => GetLaunchHistory(cheminMySystem, filtreScheduleId));
        }

        /// <summary>
        /// Lit les fichiers de log ETL, d'expédition et de commande et retourne un lancement par groupe,
        /// trié par date décroissante.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier de log</param>
        /// <param name="filtreScheduleId">Identifiant de planification recherché ; aucun filtre s'il est nul</param>
        internal static RetourAvecErreur<List<LogHistoriqueLancement>> GetLaunchHistory(string cheminMySystem, string? filtreScheduleId)
        {
            string cheminEtl = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_ETL);
            string enteteEtl = GetEnteteLogETL(Constante.SEPARATEUR_CSV);
            string cheminExpedition = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_EXPEDITION);
            string enteteExpedition = GetEnteteLogExpedition(Constante.SEPARATEUR_CSV);
            string cheminCommande = PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_COMMANDE);
            string enteteCommande = GetEnteteLogCommandeCSV(Constante.SEPARATEUR_CSV);
            List<LogHistoriqueLancement> logs = new List<LogHistoriqueLancement>();
            // The lock is held across all three reads, so no write from this process runs between
            // them.
            lock (m_file_lock)
            {
                if (FileHelper.IsFichierExiste(cheminEtl))
                {
                    RetourAvecErreur<List<LogHistoriqueLancement>> resultatEtl = LireLogHistorique(EnumTypeLog.ETL, Constante.NOM_FICHIER_LOG_DEBUT_ETL, filtreScheduleId, cheminEtl, enteteEtl);
                    // The first file that fails stops the whole read, and only its result is
                    // returned. Logs already read from other files are dropped.
                    if (!resultatEtl.IsOperationReussie)
                    {
                        return resultatEtl;
                    }

                    logs.AddRange(resultatEtl.Retour);
                }

                if (FileHelper.IsFichierExiste(cheminExpedition))
                {
                    RetourAvecErreur<List<LogHistoriqueLancement>> resultatExpedition = LireLogHistorique(EnumTypeLog.Expedition, Constante.NOM_FICHIER_LOG_DEBUT_EXPEDITION, filtreScheduleId, cheminExpedition, enteteExpedition);
                    if (!resultatExpedition.IsOperationReussie)
                    {
                        return resultatExpedition;
                    }

                    logs.AddRange(resultatExpedition.Retour);
                }

                if (FileHelper.IsFichierExiste(cheminCommande))
                {
                    RetourAvecErreur<List<LogHistoriqueLancement>> resultatCommande = LireLogHistorique(EnumTypeLog.Commande, Constante.NOM_FICHIER_LOG_DEBUT_COMMANDE, filtreScheduleId, cheminCommande, enteteCommande);
                    if (!resultatCommande.IsOperationReussie)
                    {
                        return resultatCommande;
                    }

                    logs.AddRange(resultatCommande.Retour);
                }
            }

            // Duplicates under EgaliteLogHistoriqueLancement are removed, then entries are grouped
            // by schedule start. One entry is kept per scheduled start, across all three log
            // types.
            IEnumerable<IGrouping<string, LogHistoriqueLancement>> regroupees = logs.Distinct(new EgaliteLogHistoriqueLancement()).GroupBy(x => x.SchedulesStartDateTime);
            LogResultComparer comparateur = new LogResultComparer();
            // Within a group, the entry ranked first by LogResultComparer represents it. The
            // groups are then sorted newest first.
            return RetourAvecErreurHelper.Create(regroupees.Select(groupe => groupe.OrderBy(x => x, comparateur).First()).OrderByDescending(x => x.ETLStartDateTime).ToList());
        }

        /// <summary>
        /// Récupère et retourne les logs détaillés (ETL, expédition, commande) selon les filtres fournis.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier de log à analyser</param>
        /// <param name="typeLog">Type de log à lire</param>
        /// <param name="filtreDate">Date de début recherchée ; aucun filtre si elle est vide</param>
        /// <param name="filtreId">Identifiant recherché ; aucun filtre s'il est vide</param>
        /// <param name="filtreDebutExecution">Indique que la date recherchée est la date de début de la planification (vrai) ou de l'exécution (faux)</param>
        /// <returns>Un objet résultat contenant la liste des logs ou une erreur d'analyse ou format</returns>
        internal static async Task<RetourAvecErreur<List<LogDetail>>> GetLogDetailsAsync(string cheminMySystem, EnumTypeLog typeLog, string? filtreDate, string? filtreId, bool filtreDebutExecution)
        {
            List<LogHistoriqueLancement> logs = new List<LogHistoriqueLancement>();
            // typeLog is tested as flags, so one call can combine several types, each read through
            // the cached history.
            if ((typeLog & EnumTypeLog.ETL) == EnumTypeLog.ETL)
            {
                RetourAvecErreur<List<LogHistoriqueLancement>> resultEtl = await GetListeLogASync(cheminMySystem, EnumTypeLog.ETL, filtreDate, filtreId, filtreDebutExecution);
                if (!resultEtl.TryGetRetour(out List<LogHistoriqueLancement> ok))
                {
                    // On failure, the error result carries a placeholder for each log gathered
                    // from the earlier types, not the failing type's error.
                    return RetourAvecErreurHelper.CreateAvecErreur(logs.Select(x => LogDetail.GetLogDetailPourErreur(x.NomObjet)).ToList(), null, null);
                }

                logs.AddRange(ok);
            }

            if ((typeLog & EnumTypeLog.Expedition) == EnumTypeLog.Expedition)
            {
                RetourAvecErreur<List<LogHistoriqueLancement>> resultatExpedition = await GetListeLogASync(cheminMySystem, EnumTypeLog.Expedition, filtreDate, filtreId, filtreDebutExecution);
                if (!resultatExpedition.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur(logs.Select(x => LogDetail.GetLogDetailPourErreur(x.NomObjet)).ToList(), null, null);
                }

                logs.AddRange(resultatExpedition.Retour);
            }

            if ((typeLog & EnumTypeLog.Commande) == EnumTypeLog.Commande)
            {
                RetourAvecErreur<List<LogHistoriqueLancement>> resultatCommande = await GetListeLogASync(cheminMySystem, EnumTypeLog.Commande, filtreDate, filtreId, filtreDebutExecution);
                if (!resultatCommande.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur(logs.Select(x => LogDetail.GetLogDetailPourErreur(x.NomObjet)).ToList(), null, null);
                }

                logs.AddRange(resultatCommande.Retour);
            }

            // Only the Tout value groups results. Any other combination of flags returns every
            // matching entry.
            if (typeLog == EnumTypeLog.Tout)
            {
                // Entries are grouped by launcher id, and the one ranked first by
                // LogResultComparer stands for the group. Unlike the history, the groups are
                // sorted oldest first.
                IEnumerable<IGrouping<string, LogHistoriqueLancement>> regroupees = logs.GroupBy(x => x.LauncherId);
                LogResultComparer comparateur = new LogResultComparer();
                RetourAvecErreur<List<LogDetail>> resultFinal = RetourAvecErreurHelper.Create(regroupees.Select(groupe => groupe.OrderBy(x => x, comparateur).First()).ToList().OrderBy(x => x.ETLStartDateTime).Select(rep => LogDetail.GetLogDetailPourErreur(rep)).ToList());
                return resultFinal;
            }

            return RetourAvecErreurHelper.Create(logs.Select(x => LogDetail.GetLogDetailPourErreur(x)).ToList());
        }

        private static bool IsDateCorrespondante(LogHistoriqueLancement log, string filtreDate, bool filtreDebutExecution)
        {
            // The flag selects the column compared: the schedule start when true, the run start
            // when false.
            string valeur = filtreDebutExecution ? log.SchedulesStartDateTime : log.StartDateTime;
            return filtreDate.Equals(valeur, StringComparison.Ordinal);
        }

        private static bool IsIdCorrespondant(LogHistoriqueLancement log, string filtreId)
        {
            return filtreId.Equals(log.LauncherId, StringComparison.Ordinal) || filtreId.Equals(log.ProgramId, StringComparison.Ordinal) || filtreId.Equals(log.SchedulesId, StringComparison.Ordinal);
        }

        private static async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetListeLogASync(string cheminLog, EnumTypeLog typeLog, string? filtreDate, string? filtreId, bool filtreDebutExecution)
        {
            bool isFiltreId = !string.IsNullOrWhiteSpace(filtreId);
            bool isFiltreDate = !string.IsNullOrWhiteSpace(filtreDate);
            RetourAvecErreur<List<LogHistoriqueLancement>> resultat = await GetLogHistoriquePrincipalAsync(cheminLog, typeLog);
            // With neither filter, the cached list itself is returned unchanged.
            if ((!isFiltreId && !isFiltreDate) || !resultat.TryGetRetour(out List<LogHistoriqueLancement> logs))
            {
                return resultat;
            }

            // An entry must pass both filters when both are set; a blank filter always passes.
            List<LogHistoriqueLancement> liste = logs.Where(x => (!isFiltreId || IsIdCorrespondant(x, filtreId!)) && (!isFiltreDate || IsDateCorrespondante(x, filtreDate!, filtreDebutExecution))).ToList();
            return liste;
        }

        /// <summary>
        /// Retourne les erreurs détaillées du type demandé correspondant à la date, à l'identifiant et à l'objet fournis.
        /// </summary>
        /// <param name="cheminMySystem">Chemin du dossier de log</param>
        /// <param name="typeLog">Type de log (ETL, Expédition ou Commande)</param>
        /// <param name="filtreDate">Date de début recherchée</param>
        /// <param name="filtreId">Identifiant de lanceur ou de programme recherché ; aucun filtre s'il est nul</param>
        /// <param name="filtreNomObjet">Nom de l'objet ou du programme recherché</param>
        internal static RetourAvecErreur<List<LogDetailErreur>> GetErrorDetails(string cheminMySystem, EnumTypeLog typeLog, string? filtreDate, string? filtreId, string? filtreNomObjet)
        {
            string cheminFichier;
            string entete;
            string colonneObjet;
            string colonneDebut;
            // Only a single type is accepted here. A combination of flags, or Tout, reaches the
            // default branch and throws.
            switch (typeLog)
            {
                case EnumTypeLog.ETL:
                    entete = GetEnteteLogETLErreur(Constante.SEPARATEUR_CSV);
                    cheminFichier = PathHelper.Combiner(cheminMySystem, NOM_FICHIER_LOG_ETL_ERROR);
                    colonneObjet = Constante.NOM_FICHIER_LOG_MODELE;
                    colonneDebut = Constante.NOM_FICHIER_LOG_DEBUT_ETL;
                    break;
                case EnumTypeLog.Expedition:
                    entete = GetEnteteLogExpeditionErreur(Constante.SEPARATEUR_CSV);
                    cheminFichier = PathHelper.Combiner(cheminMySystem, NOM_FICHIER_LOG_EXPEDITION_ERROR);
                    colonneObjet = Constante.NOM_FICHIER_LOG_DIFFUSION;
                    colonneDebut = Constante.NOM_FICHIER_LOG_DEBUT_EXPEDITION;
                    break;
                case EnumTypeLog.Commande:
                    entete = GetEnteteLogCommandeErreur(Constante.SEPARATEUR_CSV);
                    cheminFichier = PathHelper.Combiner(cheminMySystem, NOM_FICHIER_LOG_COMMANDE_ERROR);
                    colonneObjet = Constante.NOM_FICHIER_LOG_NOM_COMMANDE;
                    colonneDebut = Constante.NOM_FICHIER_LOG_DEBUT_COMMANDE;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(typeLog));
            }

            lock (m_file_lock)
            {
                // A missing error file means there are no errors, so it returns an empty list as a
                // success.
                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    return RetourAvecErreurHelper.Create(new List<LogDetailErreur>());
                }

                // The read runs under the write lock, so it never sees a line that is half written
                // by this process.
                return LireLogErreur(typeLog, filtreDate, filtreId, filtreNomObjet, cheminFichier, entete, colonneObjet, colonneDebut);
            }
        }

        /// <summary>
        /// Retourne le nom de l'utilisateur du client avec le nom du domaine s'il existe, sinon le nom de l'utilisateur système.
        /// </summary>
        private static string GetNomUtilisateur()
        {
            // The domain and the user are joined with PathHelper.Combiner. Without a domain, only
            // the user name is written.
            if (!string.IsNullOrEmpty(Environment.UserDomainName))
            {
                return PathHelper.Combiner(Environment.UserDomainName, Environment.UserName);
            }

            return Environment.UserName;
        }

        private static Dictionary<string, int> GetIndexColonnesCsv(IEnumerable<string> cols)
        {
            Dictionary<string, int> index = new Dictionary<string, int>();
            // Maps each header name to its position. A repeated name makes Add throw
            // ArgumentException.
            cols.Select((col, i) => System.Tuple.Create(col, i)).ForEach(item => index.Add(item.Item1, item.Item2));
            return index;
        }

        #endregion Recuperation des logs

        #endregion Méthodes

        /// <summary>
        /// Description d'un fichier de log : type, entête attendu, colonnes propres au type et nom du fichier.
        /// </summary>
        private readonly partial record struct LogFileKey(EnumTypeLog TypeLog, string EnteteAttendu, string ColonneDateDebut, string ColonneVersion, string NomFichier);
    }
}
