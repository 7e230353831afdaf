/*
 * Keeps a table recoverable by copying its rows to a backup table rather than moving the table
 * itself. Backup, starting from the no-backup state, keeps the table that dataProvider.e returns
 * for the fixed backup name and copies every source row into it. Restore, once a backup exists,
 * empties the source, copies the backup rows back and drops the backup through the base
 * DropBackup. Both run inside a transaction scope that is rolled back and rethrown on any failure,
 * and stateFlags controls which of the two calls may act.
 */
namespace ODataProvider
{
    using System;
    /// <summary>
    /// Provides the methods and props to process backup table.
    /// </summary>
    internal sealed class CopyBackupStrategy
        : BackupStrategy
    {
        /// <summary>
        /// True if it is in transaction mode.
        /// </summary>
        private bool transactionMode;

        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">Data access object.</param>
        /// <param name="transactionMode">True if it is using transaction mode.</param>
        /// <param name="logger">The logger.</param>
        public CopyBackupStrategy(ChangeCaptureAccess dataAccess, bool transactionMode, EvdeFen.Sql.ILogger logger)
            : base(dataAccess, transactionMode, logger)
        {
            // The base class keeps its transactionMode private, so this class stores its own copy
            // for the transaction scope calls below.
            this.transactionMode = transactionMode;
        }

        /// <summary>
        /// Restore a table.
        /// </summary>
        /// <param name="srcTable">The source table restored to.</param>
        public override void Restore(EvdeFen.Sql.SqlTable srcTable)
        {
            // Restore does nothing unless Backup has succeeded on this instance, and that success
            // is also what sets backupTable.
            if (!HasState(BackupCreatedState)) return;

            bool doTransResult = true;
            try
            {
                SqlTableHelper2.BeginTransactionScope(dataProvider, true, transactionMode, logger);

                try
                {
                    // The source is emptied first so the copied-back rows replace its current rows
                    // instead of being added to them; a failure here is logged and rethrown to the
                    // outer rollback.
                    SqlTableHelper2.ClearTable(dataProvider, srcTable);
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()), "Unable to clear rows of the original table '{0}'. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                    throw;
                }

                try
                {
                    SqlTableHelper2.CopyTableData(dataProvider, backupTable, srcTable);
                    // DropBackup still sees BackupCreatedState and drops backupTable in its own
                    // scope; it logs and swallows its own errors, so the next line resets the
                    // state whether or not the drop worked.
                    DropBackup(srcTable);
                    stateFlags = NoBackupState;
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.w.H(dataProvider.MI()), "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                    throw;
                }
                SqlTableHelper2.EndTransactionScope(dataProvider, true, transactionMode, logger);
            }
            catch (System.Exception e)
            {
                SqlTableHelper2.RollbackTransactionScope(dataProvider, true, transactionMode, logger, e);
                throw;
            }
            finally
            {
                SqlTableHelper2.ReleaseConnection(dataProvider, doTransResult);
            }
        }

        /// <summary>
        /// Back a table.
        /// </summary>
        /// <param name="srcTable">The source table to backup.</param>
        public override void Backup(EvdeFen.Sql.SqlTable srcTable)
        {
            // Backup acts only from NoBackupState, so a second call before Restore or DropBackup
            // leaves the first backup untouched.
            if (!HasState(NoBackupState)) return;
            backupTable = BackupStrategy.CreateBackupTable(srcTable);

            bool doTransResult = true;
            try
            {
                SqlTableHelper2.BeginTransactionScope(dataProvider, true, transactionMode, logger);
                try
                {
                    // The returned table replaces the name-only one from CreateBackupTable, and
                    // the copy, restore and drop steps all use it.
                    backupTable = dataProvider.e(srcTable, backupTable, true, null);
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()), "Unable to create the backup table of the '{0}' for backup. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                    throw;
                }
                try
                {
                    SqlTableHelper2.CopyTableData(dataProvider, srcTable, backupTable);
                    // The state changes only after the rows are copied, so a failed copy leaves
                    // NoBackupState and Restore will not act on a partial backup.
                    stateFlags = BackupCreatedState;
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()), "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                    throw;
                }

                SqlTableHelper2.EndTransactionScope(dataProvider, true, transactionMode, logger);
            }
            catch (System.Exception e)
            {
                SqlTableHelper2.RollbackTransactionScope(dataProvider, true, transactionMode, logger, e);
                throw;
            }
            finally
            {
                SqlTableHelper2.ReleaseConnection(dataProvider, doTransResult);
            }
        }
    }
}
