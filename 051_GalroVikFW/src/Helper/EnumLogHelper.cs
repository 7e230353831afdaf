/*
 * Extension methods for the log enums. They derive log file names, display labels and per-journal
 * defaults for size and end date. They also forward diagnostic writes and activation checks to
 * Journal. The methods are plain switches on the enum value, except the Ecrire overloads and
 * IsActived, which call Journal, and GetDateDeFinParDefaut, which reads the clock.
 */
using System;
using System.Diagnostics;

namespace GalroVik.FW.Helper
{
    public static class EnumLogHelper
    {
        #region Methods

        /// <summary>
        /// Diagnostic journals other than Aucun get their own file, e.g. RequeteurSql gives
        /// "GalroVik_diagnostics_RequeteurSql.log"; journalDiagnostic is ignored for LogError.
        /// </summary>
        public static string GetFichierName(this EnumLog log, EnumJournalDiagnostic journalDiagnostic)
        {
            switch (log)
            {
                case EnumLog.LogError:
                    return @"GalroVik_error.log";

                case EnumLog.LogDiagnostics:
                    // Aucun yields the plain "GalroVik_diagnostics.log".
                    return @"GalroVik_diagnostics" + (journalDiagnostic == EnumJournalDiagnostic.Aucun ? string.Empty : $"_{journalDiagnostic.ToString()}") + @".log";

                default:
                    // Any EnumLog value other than the two handled throws.
                    throw new ArgumentOutOfRangeException(nameof(log));
            }
        }

        public static void Ecrire(this EnumJournalDiagnostic journalDiagnostic, Func<string> getMessage)
        {
            Journal.EcrireDiagnostic(journalDiagnostic, getMessage);
        }

        /// <summary>
        /// Passes the same message delegate to each journal in array order; an empty array writes
        /// nothing.
        /// </summary>
        public static void Ecrire(this EnumJournalDiagnostic[] journalDiagnostic, Func<string> getMessage)
        {
            foreach (var log in journalDiagnostic)
            {
                log.Ecrire(getMessage);
            }
        }

        /// <summary>
        /// Same as the delegate-only overload, but also hands the stopwatch to Journal.
        /// </summary>
        public static void Ecrire(this EnumJournalDiagnostic journalDiagnostic, Stopwatch stopWatch, Func<string> getMessage)
        {
            Journal.EcrireDiagnostic(journalDiagnostic, getMessage, stopWatch);
        }

        /// <summary>
        /// Any member not listed falls back to its enum name, so Aucun gives "Aucun".
        /// </summary>
        public static string GetLibelle(this EnumJournalDiagnostic log)
        {
            return log switch
            {
                EnumJournalDiagnostic.CallBackEtl => "CallBack Etl",
                EnumJournalDiagnostic.CacheIdentityProvider => "Cache IdentityProvider",
                EnumJournalDiagnostic.LenteurChargementProjet => "Lenteur de chargement du projet",
                EnumJournalDiagnostic.DiffusionOneDrive => "Diffusion OneDrive",
                EnumJournalDiagnostic.LancementProgrammations => "Lancement Programmations",
                EnumJournalDiagnostic.RequeteurSql => "Requêteur SQL",
                EnumJournalDiagnostic.PerformanceProgrammationEtEtl => "Performance Programmation et Etl",
                EnumJournalDiagnostic.PerformanceDiffusion => "Performance Diffusion",
                _ => log.ToString()
            };
        }

        /// <summary>
        /// Exactly the eight members labelled in GetLibelle return true; any other member, Aucun
        /// included, returns false.
        /// </summary>
        public static bool IsParametrableParAdministrateur(this EnumJournalDiagnostic log)
        {
            return log switch
            {
                EnumJournalDiagnostic.CallBackEtl => true,
                EnumJournalDiagnostic.CacheIdentityProvider => true,
                EnumJournalDiagnostic.LenteurChargementProjet => true,
                EnumJournalDiagnostic.DiffusionOneDrive => true,
                EnumJournalDiagnostic.LancementProgrammations => true,
                EnumJournalDiagnostic.RequeteurSql => true,
                EnumJournalDiagnostic.PerformanceProgrammationEtEtl => true,
                EnumJournalDiagnostic.PerformanceDiffusion => true,
                _ => false
            };
        }

        /// <summary>
        /// CallBackEtl and LancementProgrammations default to 128 * 1024 * 1024 = 134,217,728;
        /// every other member gets 2 * 1024 * 1024 = 2,097,152.
        /// </summary>
        public static int GetTailleJournalParDefaut(this EnumJournalDiagnostic log)
        {
            return log switch
            {
                EnumJournalDiagnostic.CallBackEtl => 128 * 1024 * 1024,
                EnumJournalDiagnostic.LancementProgrammations => 128 * 1024 * 1024,
                _ => 2 * 1024 * 1024
            };
        }

        /// <summary>
        /// Based on DateTime.Now, so each call gives a new local time: two days ahead for
        /// CallBackEtl, six for LancementProgrammations, one for the rest.
        /// </summary>
        public static DateTime GetDateDeFinParDefaut(this EnumJournalDiagnostic log)
        {
            return log switch
            {
                EnumJournalDiagnostic.CallBackEtl => DateTime.Now.AddDays(2),
                EnumJournalDiagnostic.LancementProgrammations => DateTime.Now.AddDays(6),
                _ => DateTime.Now.AddDays(1)
            };
        }

        public static bool IsActived(this EnumJournalDiagnostic log)
        {
            return Journal.IsActivedJournalDiagnostic(log);
        }
        #endregion Methods
    }
}
