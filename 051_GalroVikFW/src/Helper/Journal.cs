using MyException.FW.Classe;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// The product's log files: errors and journal lines go to GalroVik_error.log, diagnostic
    /// journals that an administrator switched on go to GalroVik_diagnostics_*.log, all in the
    /// folder given to Initialiser (the temp folder before it).
    /// </summary>
    public static class Journal
    {
        private static readonly object _verrou = new object();
        private static readonly ConcurrentDictionary<EnumJournalDiagnostic, LogActivable> _logsActivables = new ConcurrentDictionary<EnumJournalDiagnostic, LogActivable>();
        private static string _dossier;
        private static string _entete;

        public static void Initialiser(string produit, string dossier, string version, string revision, string dateCompilation)
        {
            _dossier = dossier;
            _entete = $"{produit} {version} {revision} {dateCompilation}".Trim();
        }

        public static void EcrireException(Exception ex, string prefixe = null)
        {
            EcrireJournal(string.IsNullOrEmpty(prefixe) ? ex.ToString() : prefixe + Environment.NewLine + ex, EnumLog.Erreur);
        }

        public static void EcrireErreur(string e)
        {
            EcrireJournal(e, EnumLog.Erreur);
        }

        public static void EcrireJournal(string message, EnumLog enumLog = EnumLog.Log)
        {
            Ecrire(GetChemin(EnumLog.LogError.GetFichierName(EnumJournalDiagnostic.Aucun)), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{enumLog}] {message}", _entete);
        }

        /// <summary>
        /// Written only while the journal is switched on and its file is under its size; the message
        /// is built only then.
        /// </summary>
        public static void EcrireDiagnostic(EnumJournalDiagnostic journalDiagnostic, Func<string> getMessage, Stopwatch stopWatch = null)
        {
            if (!IsActivedJournalDiagnostic(journalDiagnostic))
            {
                return;
            }

            string chemin = GetChemin(EnumLog.LogDiagnostics.GetFichierName(journalDiagnostic));
            if (File.Exists(chemin) && new FileInfo(chemin).Length >= _logsActivables[journalDiagnostic].TailleJournal)
            {
                return;
            }

            string duree = stopWatch == null ? string.Empty : $" ({stopWatch.ElapsedMilliseconds} ms)";
            Ecrire(chemin, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {getMessage()}{duree}", _entete);
        }

        public static bool IsActivedJournalDiagnostic(EnumJournalDiagnostic journalDiagnostic)
        {
            return _logsActivables.TryGetValue(journalDiagnostic, out LogActivable log) && log.IsActived && log.DateDeFin > DateTime.Now;
        }

        /// <summary>
        /// The journals an administrator can set, with their current state (off with the default
        /// size and end date when never set).
        /// </summary>
        public static List<LogActivable> GetListeLogActivables()
        {
            return Enum.GetValues<EnumJournalDiagnostic>().Distinct()
                       .Where(journal => journal.IsParametrableParAdministrateur())
                       .Select(journal => _logsActivables.TryGetValue(journal, out LogActivable log)
                                              ? log
                                              : new LogActivable(journal, false, journal.GetTailleJournalParDefaut(), journal.GetDateDeFinParDefaut()))
                       .ToList();
        }

        public static RetourAvecErreur ModifierLogActivable(LogActivable logActivable)
        {
            if (!logActivable.TypeJournal.IsParametrableParAdministrateur())
            {
                return new RetourAvecErreur(false, $"{logActivable.TypeJournal.GetLibelle()} n'est pas paramétrable.");
            }

            _logsActivables[logActivable.TypeJournal] = logActivable;
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Adds message as a line of cheminFichier (or replaces the file when isAjouter is false);
        /// entete is written first in a new file. A file that cannot be written loses the line.
        /// </summary>
        public static void Ecrire(string cheminFichier, string message, string entete = null, bool isAjouter = true, bool isAvecBOM = false)
        {
            lock (_verrou)
            {
                try
                {
                    bool isNouveau = !isAjouter || !File.Exists(cheminFichier);
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(cheminFichier)));
                    using var writer = new StreamWriter(cheminFichier, isAjouter, EncodingHelper.GetUTF8(isAvecBOM));
                    if (isNouveau && !string.IsNullOrEmpty(entete))
                    {
                        writer.WriteLine(entete);
                    }

                    writer.WriteLine(message);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private static string GetChemin(string nomFichier)
        {
            return Path.Combine(_dossier ?? Path.GetTempPath(), nomFichier);
        }
    }
}
