/*
 * Buffers audit log entries in memory per database path and writes them out in batches from a
 * static one-minute timer. EnregistrerAuditChamp, EnregistrerAuditDiffusionProgrammation and
 * EnregistrerAuditDashboard add entries to the buffer under a lock. On each tick the handler
 * empties each database's list, splits it by entry type and hands each group to
 * LogHelper.AddDashboardLogs on a background task. While PurgeLog runs, a fuse flag makes ticks
 * discard the buffer with a journal error and makes VerifierEtatBase skip migration. The audit
 * flag is cached for one database at a time, and the remaining methods wrap LogHelper calls,
 * turning exceptions into RetourAvecErreur.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Log;
using MyTranslation.FW;

#endregion

namespace MyKernel.Server.Log.Service
{
    public sealed class PersistanceLog : IPersistanceLogSimple
    {
        /// <summary>
        /// Guards _memTemp, which is shared by the Enregistrer methods on caller threads and the
        /// timer handler on a thread-pool thread.
        /// </summary>
        private static readonly object _verrou = new object();

        /// <summary>
        /// Keyed by database path; each list mixes the three DTO kinds waiting for the next tick.
        /// Keys are never removed: the handler clears lists but keeps them in the dictionary.
        /// </summary>
        private static readonly Dictionary<string, List<IDetailedFields>> _memTemp =
            new Dictionary<string, List<IDetailedFields>>();

        /// <summary>
        /// True only while PurgeLog is running its purge.
        /// </summary>
        private static bool _isFusibleDeclenche;
        /// <summary>
        /// Null until GetIsAuditActived reads a value or SetIsAuditActived stores one; its database
        /// is _isAuditActivedPathDatabase.
        /// </summary>
        private static bool? _isAuditActived;
        private static string? _isAuditActivedPathDatabase;

        /// <summary>
        /// Runs once per process, before the first use of the type. Elapsed fires every 60000 ms,
        /// one minute, so a buffered entry waits at most about that long.
        /// </summary>
        static PersistanceLog()
        {
            var timer = new System.Timers.Timer(interval: 60000);
            timer.Elapsed += TimerFusible_PlanificationDemarree;
            timer.Start();
        }

        /// <summary>
        /// Holds no state of its own: every instance works on the same static fields.
        /// </summary>
        public PersistanceLog()
        {
        }

        /// <summary>
        /// Flushes the buffer or, while a purge is running, discards it.
        /// </summary>
        private static void TimerFusible_PlanificationDemarree(object? sender, ElapsedEventArgs e)
        {
            lock (_verrou)
            {
                if (_isFusibleDeclenche)
                {
                    // Writes one journal error per database with pending entries, then drops them.
                    // For example, two databases with entries give two errors, and none of those
                    // entries is written later.
                    foreach ((string pathDatabaseCourante, List<IDetailedFields> detailedFieldsDtos)
                             in _memTemp.Where(predicate: kvp => kvp.Value.Any()))
                    {
                        Journal.EcrireErreur(e: Traduction.rs_FusibleEcritureBaseDeLogs);
                        detailedFieldsDtos.Clear();
                    }

                    // Skips persistence for this tick; entries added afterwards wait for the next
                    // tick.
                    return;
                }

                foreach ((string pathDatabaseCourante, List<IDetailedFields> detailedFieldsDtos) in _memTemp)
                {
                    if (detailedFieldsDtos.Any())
                    {
                        // Copies the list before clearing it inside the lock, so the tasks below
                        // read a snapshot that later Enregistrer calls cannot change.
                        List<IDetailedFields> listeALaSauvegarde = detailedFieldsDtos.ToList();
                        detailedFieldsDtos.Clear();
                        // OfType splits by runtime type; only these three DTO types are passed on.
                        List<DetailedFieldLogsDTO> detailedFieldLogsDtos =
                            listeALaSauvegarde.OfType<DetailedFieldLogsDTO>().ToList();
                        if (detailedFieldLogsDtos.Any())
                        {
                            // Not awaited. The lock is released before the write ends, and this
                            // handler does not look at the result or any exception. One database
                            // can start up to three tasks per tick.
                            _ = Task.Run(action: () => LogHelper.AddDashboardLogs(
                                pathDatabaseCourante,
                                detailedFieldLogsDtos));
                        }

                        List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos =
                            listeALaSauvegarde.OfType<DetailedDistributionLogsDTO>().ToList();
                        if (detailedDistributionLogsDtos.Any())
                        {
                            _ = Task.Run(action: () => LogHelper.AddDashboardLogs(
                                pathDatabaseCourante,
                                detailedDistributionLogsDtos));
                        }

                        List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos =
                            listeALaSauvegarde.OfType<DetailedDashboardLogsDTO>().ToList();
                        if (detailedDashboardLogsDtos.Any())
                        {
                            _ = Task.Run(action: () => LogHelper.AddDashboardLogs(
                                pathDatabaseCourante,
                                detailedDashboardLogsDtos));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports success without migrating while a purge is running. Otherwise it runs
        /// LogHelper.MigrateDatabase and wraps any exception.
        /// </summary>
        public RetourAvecErreur VerifierEtatBase(string pathDatabase)
        {
            if (_isFusibleDeclenche)
            {
                return RetourAvecErreur.OperationReussie;
            }

            try
            {
                LogHelper.MigrateDatabase(pathDatabase);

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        public RetourAvecErreur<bool> GetIsAuditActived(string pathDatabase)
        {
            // The value is cached in a static field, together with the database it was read or
            // set for. Another pathDatabase reads its own value from the database.
            if ((_isAuditActived != null) && (_isAuditActivedPathDatabase == pathDatabase))
            {
                return _isAuditActived;
            }

            // On lit la valeur en base
            RetourAvecErreur<bool> isAuditActived = LogHelper.ReadBoolParameter(pathDatabase);
            // A failed read is returned without caching, so the next call reads the database
            // again.
            if (!isAuditActived.IsOperationReussie)
            {
                return isAuditActived;
            }

            // On la met en mémoire
            _isAuditActivedPathDatabase = pathDatabase;
            // The assignment caches the value and also supplies the return value.
            return _isAuditActived = isAuditActived.Retour;
        }

        public RetourAvecErreur SetIsAuditActived(string pathDatabase, bool isActived)
        {
            static RetourAvecErreur SetParametreEnBase(string pathDatabase, bool isActived)
            {
                RetourAvecErreur retourParametre =
                    LogHelper.SetBoolParameter(pathDatabase, isActived);
                return retourParametre;
            }

            // Previous cache values, restored if scheduling the write throws.
            var savedValue = _isAuditActived;
            var savedPathDatabase = _isAuditActivedPathDatabase;
            try
            {
                // Optimiste on enregistre temporairement en mémoire le paramétrage
                _isAuditActivedPathDatabase = pathDatabase;
                _isAuditActived = isActived;
                // Not awaited. The caller gets success before the database is written, and the
                // cache keeps the new value whatever SetBoolParameter returns.
                _ = Task.Run(function: () => SetParametreEnBase(pathDatabase: pathDatabase, isActived: isActived));

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                _isAuditActived = savedValue;
                _isAuditActivedPathDatabase = savedPathDatabase;
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Has no cache: each call reads the database.
        /// </summary>
        public RetourAvecErreur<int> GetAuditDureeConservationEnJours(string pathDatabase)
        {
            // On lit la valeur en base
            RetourAvecErreur<int> getAuditDureeConservationEnJours =
                LogHelper.ReadIntParameter(pathDatabase);
            return getAuditDureeConservationEnJours;
        }

        /// <summary>
        /// Returns success once the write is scheduled. The catch covers only the scheduling step,
        /// not the result of SetIntParameter.
        /// </summary>
        public RetourAvecErreur SetAuditDureeConservationEnJours(string pathDatabase, int auditDureeConservationEnJours)
        {
            static RetourAvecErreur
                SetAuditDureeConservationEnJoursEnBase(string pathDatabase, int auditDureeConservationEnJours)
            {
                RetourAvecErreur retourParametre =
                    LogHelper.SetIntParameter(pathDatabase,
                        auditDureeConservationEnJours);
                return retourParametre;
            }

            try
            {
                _ = Task.Run(function: () => SetAuditDureeConservationEnJoursEnBase(pathDatabase: pathDatabase,
                    auditDureeConservationEnJours: auditDureeConservationEnJours));

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Queues the entries for the timer instead of writing them. The first call for a database
        /// stores a copy of the input list; later calls append to it. An empty input still creates
        /// an entry, which the timer skips because it has no items.
        /// </summary>
        public RetourAvecErreur EnregistrerAuditChamp(string pathDatabase,
            List<DetailedFieldLogsDTO> detailedFieldLogsDtos)
        {
            try
            {
                lock (_verrou)
                {
                    if (_memTemp.TryGetValue(key: pathDatabase, value: out List<IDetailedFields>? detailedFields))
                    {
                        detailedFields.AddRange(collection: detailedFieldLogsDtos);
                    }
                    else
                    {
                        _memTemp.Add(key: pathDatabase,
                            value: new List<IDetailedFields>(
                                collection: detailedFieldLogsDtos.ToList()));
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Same buffering as EnregistrerAuditChamp, in the same per-path buffer.
        /// </summary>
        public RetourAvecErreur EnregistrerAuditDiffusionProgrammation(string pathDataBase,
            List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos)
        {
            try
            {
                lock (_verrou)
                {
                    if (_memTemp.TryGetValue(key: pathDataBase, value: out List<IDetailedFields>? detailedFields))
                    {
                        detailedFields.AddRange(collection: detailedDistributionLogsDtos);
                    }
                    else
                    {
                        _memTemp.Add(key: pathDataBase,
                            value: new List<IDetailedFields>(
                                collection: detailedDistributionLogsDtos.ToList()));
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Same buffering again, for dashboard entries.
        /// </summary>
        public RetourAvecErreur EnregistrerAuditDashboard(string pathDataBase,
            List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos)
        {
            try
            {
                lock (_verrou)
                {
                    if (_memTemp.TryGetValue(key: pathDataBase, value: out List<IDetailedFields>? detailedFields))
                    {
                        detailedFields.AddRange(collection: detailedDashboardLogsDtos);
                    }
                    else
                    {
                        _memTemp.Add(key: pathDataBase,
                            value: new List<IDetailedFields>(
                                collection: detailedDashboardLogsDtos.ToList()));
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Passes the request straight to LogHelper. The catch uses different tuple element names,
        /// but the tuple types are the same, so it returns the same type.
        /// </summary>
        public RetourAvecErreur<Dictionary<(string idProjet, string idClasseur), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpacted(
            string pathDataBase, IEnumerable<(string idProjet, string idClose)> idChamps)
        {
            try
            {
                return LogHelper.GetImpactsEtDependancesClasseursImpactedAvecMotifs(pathDataBase,
                    idChamps);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<
                    Dictionary<(string IdClasseurSource, string IdChampSource),
                        List<ImpactEtDependanceItemImpacted>>>(e: ex);
            }
        }

        /// <summary>
        /// Writes the impact items through LogHelper.AddImpactLogs to the given path and converts
        /// any exception into an error result.
        /// </summary>
        public RetourAvecErreur ChargerImpactsEtDependancesLecteurs(string configurationCheminMySystem,
            Dictionary<(string idProjet, string idClasseur),
                List<ImpactEtDependanceItemImpacted>> itemsImpacteds)
        {
            try
            {
                return LogHelper.AddImpactLogs(
                    configurationCheminMySystem, itemsImpacteds);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
        }

        /// <summary>
        /// Reads workbook impact details straight from LogHelper, with no buffering or cache.
        /// </summary>
        public RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>>
            GetImpactEtDependanceDetailClasseur(string pathDataBase,
                ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            try
            {
                return LogHelper.GetWorkbookImpactDetails(pathDataBase,
                    parametres);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>>(e: ex);
            }
        }

        /// <summary>
        /// Same pass-through for distribution impact details.
        /// </summary>
        public RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>>
            GetImpactEtDependanceDetailDiffusion(string pathDataBase,
                ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            try
            {
                return LogHelper.GetDistributionImpactDetails(pathDataBase,
                    parametres);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>>(e: ex);
            }
        }

        /// <summary>
        /// Same pass-through for dashboard impact details.
        /// </summary>
        public RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>
            GetImpactEtDependanceDetailTableauDeBord(string pathDataBase,
                ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            try
            {
                return LogHelper.GetDashboardImpactDetails(pathDataBase,
                    parametres);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>(e: ex);
            }
        }

        /// <summary>
        /// Does nothing and reports success unless the audit flag of this database is true. If
        /// GetIsAuditActived or SetIsAuditActived has not run in this process yet, no purge
        /// happens; a flag cached for another database is replaced by this database's own.
        /// </summary>
        public RetourAvecErreur PurgeLog(string pathDataBase)
        {
            // The null check runs first, so GetIsAuditActived is called only when some flag is
            // already cached. A failed read also ends with success and no purge.
            if ((_isAuditActived == null) || !GetIsAuditActived(pathDataBase).TryGetRetour(out var isAuditActived) ||
                !isAuditActived)
            {
                return RetourAvecErreur.OperationReussie;
            }

            try
            {
                // The fuse stays on for the whole purge. If it spans a timer tick, that tick
                // discards the buffered entries of every database, not only this one.
                _isFusibleDeclenche = true;
                LogHelper.PurgeOldLogs(pathDataBase, true);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(e: ex);
            }
            finally
            {
                // Runs even when the purge throws, so the fuse never stays set after PurgeLog
                // returns.
                _isFusibleDeclenche = false;
            }

            // Success means only that PurgeOldLogs returned without throwing.
            return RetourAvecErreur.OperationReussie;
        }
    }
}
