namespace ODataProvider
{
    /// <summary>
    /// Provides the methods and props to process backup table.
    /// </summary>
    internal abstract class BackupStrategy
    {
        /// <summary>
        /// DataAccess.
        /// </summary>
        protected internal ChangeCaptureAccess dataProvider;

        /// <summary>
        /// The logger.
        /// </summary>
        protected internal EvdeFen.Sql.ILogger logger;

        /// <summary>
        /// Status.
        /// </summary>
        protected internal int stateFlags;

        /// <summary>
        /// Backup table.
        /// </summary>
        protected internal EvdeFen.Sql.SqlTable backupTable;

        /// <summary>
        /// True if it is in transaction mode.
        /// </summary>
        private bool transactionMode;

        /// <summary>
        /// Status for not yet executed.
        /// </summary>
        public static readonly int NoBackupState = 1;

        /// <summary>
        /// Status for table is already backup/restored.
        /// </summary>
        public static readonly int BackupCreatedState = 2;

        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">Data access object.</param>
        /// <param name="transactionMode">True if it is using transaction mode.</param>
        /// <param name="logger">The logger.</param>
        public BackupStrategy(ChangeCaptureAccess dataAccess, bool transactionMode, EvdeFen.Sql.ILogger logger)
        {
            // Every strategy starts in NoBackupState, so DropBackup and Restore do nothing until
            // Backup succeeds.
            dataProvider = dataAccess;
            this.logger = logger;
            this.transactionMode = transactionMode;
            stateFlags = NoBackupState;
        }

        /// <summary>
        /// Restore a table.
        /// </summary>
        /// <param name="srcTable">The source table restored to.</param>
        public abstract void Restore(EvdeFen.Sql.SqlTable srcTable);

        /// <summary>
        /// Back the table.
        /// </summary>
        /// <param name="srcTable">The source table to backup.</param>
        public abstract void Backup(EvdeFen.Sql.SqlTable srcTable);

        /// <summary>
        /// Clear all backup tables.
        /// </summary>
        /// <param name="tableSrc">The source table.</param>
        public void DropBackup(EvdeFen.Sql.SqlTable tableSrc)
        {
            // Only acts after a backup was made. When backupTable was never kept, as in rename
            // mode, the name is built again from the source table.
            if (!HasState(BackupCreatedState)) return;
            if (backupTable == null)
            {
                backupTable = CreateBackupTable(tableSrc);
            }
            try
            {
                bool doTransResult = true;
                try
                {
                    // The drop runs in its own scope, opened with true, so it is not mixed with
                    // any scope that is already open.
                    SqlTableHelper2.BeginTransactionScope(dataProvider, true, transactionMode, logger);
                    SqlTableHelper2.DropTable(dataProvider, backupTable);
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
                // The state resets only after the drop worked; on failure it stays
                // BackupCreatedState, so a later call can try again.
                stateFlags = NoBackupState;
            }
            catch (System.Exception ex)
            {
                if (logger != null) logger.Log(2, LogModules.vA.H(dataProvider.MI()), "Unable to drop the backup table of '{0}'. Error: {1}", new object[] { tableSrc.GetFullName(), StringUtil.CJ(ex) });
            }
        }

        /// <summary>
        /// Check if condition is yet done.
        /// </summary>
        /// <param name="status">THe status</param>
        /// <returns>booleaN</returns>
        public bool HasState(int status)
        {
            // The states are bit flags, 1 and 2, and this tests whether any bit of status is set
            // in the current state.
            return (status & stateFlags) > 0;
        }

        /// <summary>
        /// Returns a table name of backup table.
        /// </summary>
        /// <param name="tableSrc">The source table.</param>
        /// <returns>The table name of backup table of <code>table</code>.</returns>
        protected internal static EvdeFen.Sql.SqlTable CreateBackupTable(EvdeFen.Sql.SqlTable tableSrc)
        {
            // The name is fixed per table, for example Orders gives Orders_evdefen_backup_table_,
            // in the same catalog and schema, so a second backup of the same table reuses that
            // name.
            string backupTableName = tableSrc.GetName() + "_evdefen_backup_table_";
            return EvdeFen.Sql.SqlTable.CreateBuilder(tableSrc.GetCatalog(), tableSrc.GetSchema(), backupTableName).Build();
        }
    }
}
