/*
 * Keeps a table recoverable by renaming it to the fixed backup name instead of copying its rows.
 * Backup, starting from the no-backup state, drops any leftover table with that name and renames
 * the source to it. Restore, once a backup exists, drops whatever now holds the source name and
 * renames the backup back. Each runs inside a transaction scope that is rolled back and rethrown
 * on failure, and stateFlags controls which call may act.
 */
namespace ODataProvider
{
    /// <summary>
    /// Provides the methods and props to process backup table.
    /// </summary>
    internal sealed class RenameBackupStrategy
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
        public RenameBackupStrategy(ChangeCaptureAccess dataAccess, bool transactionMode, EvdeFen.Sql.ILogger logger)
            : base(dataAccess, transactionMode, logger)
        {
            // This class keeps its own copy of the flag because the base field is private.
            this.transactionMode = transactionMode;
        }

        /// <summary>
        /// Restore a table.
        /// </summary>
        /// <param name="srcTable">The source table restored to.</param>
        public override void Restore(EvdeFen.Sql.SqlTable srcTable)
        {
            // There is nothing to undo unless Backup renamed the table on this instance.
            if (!HasState(BackupCreatedState)) return;

            // The backup name is rebuilt from the source rather than read from backupTable,
            // because Backup never sets that field in this class.
            EvdeFen.Sql.SqlTable backTable = BackupStrategy.CreateBackupTable(srcTable);

            bool doTransResult = true;
            try
            {
                SqlTableHelper2.BeginTransactionScope(dataProvider, true, transactionMode, logger);

                try
                {
                    // Dropping the current source table frees its name for the rename; unlike the
                    // drop in Backup, a failure here is rethrown, so the rename is not attempted.
                    SqlTableHelper2.DropTable(dataProvider, srcTable);
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(5, LogModules.vA.H(dataProvider.MI()), "Unable to drop the table '{0}' for restoration. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                    throw;
                }

                try
                {
                    SqlTableHelper2.RenameTable(dataProvider, backTable, srcTable);
                    stateFlags = NoBackupState;
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()), "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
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
            if (!HasState(NoBackupState)) return;

            // This local hides the base backupTable field, which stays null, so DropBackup builds
            // the same name again through CreateBackupTable.
            EvdeFen.Sql.SqlTable backupTable = BackupStrategy.CreateBackupTable(srcTable);

            bool doTransResult = true;
            try
            {
                SqlTableHelper2.BeginTransactionScope(dataProvider, true, transactionMode, logger);
                try
                {
                    // A leftover table with the backup name is removed first; a failure here is
                    // only logged at level 5 and not rethrown, so Backup still goes on to the
                    // rename.
                    SqlTableHelper2.DropTable(dataProvider, backupTable);
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(5, LogModules.vA.H(dataProvider.MI()), "Unable to drop the table '{0}' for backup. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
                }

                try
                {
                    SqlTableHelper2.RenameTable(dataProvider, srcTable, backupTable);
                    // The state changes only once the rename has succeeded, so after a failed
                    // rename Restore does nothing.
                    stateFlags = BackupCreatedState;
                }
                catch (System.Exception e)
                {
                    if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()).C("[Insert Temporary Table Mode]"), "Unable to rename the table '{0}' for backup. Error: {1}", new object[] { srcTable.GetFullName(), StringUtil.CJ(e) });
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
