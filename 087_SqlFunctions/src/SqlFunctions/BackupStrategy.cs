/*
 * Keeps a target table recoverable while it is rewritten. Subclasses supply BackupTable2 and
 * RestoreTable, and this base holds the shared provider, logger, backup table and a BackupState
 * that moves between StateOriginal and StateBackedUp. Callers back up first, then either restore
 * or drop the backup.
 */
using EvdeFen.Sql;



namespace SqlFunctions
{
    internal abstract class BackupStrategy
    {
        protected internal RealDbDataAccessBase Provider;
        protected internal ILogger Logger;
        /// <summary>
        /// Holds StateOriginal or StateBackedUp, and HasFlag tests it bitwise: with the state at 2,
        /// HasFlag(StateOriginal) is 1 &amp; 2 = 0, so it returns false.
        /// </summary>
        protected internal int BackupState;
        protected internal SqlTable BackupTable;
        public abstract void BackupTable2(SqlTable table);
        public abstract void RestoreTable(SqlTable table);

        public BackupStrategy(RealDbDataAccessBase provider, ILogger logger)
        {
            this.Provider = provider;
            this.Logger = logger;
            BackupState = StateOriginal;
        }

        public void DropBackupTable(SqlTable sqlTableName)
        {
            if (!this.HasFlag(StateBackedUp))
            {
                return;
            }
            // Strategies that keep the backup name only in a local leave this null, so the name is
            // derived again from the original table.
            if (BackupTable == null)
            {
                BackupTable = CreateBackupTable(sqlTableName);
            }
            try
            {
                TableOperations.DropTable(Provider, BackupTable);
                // The state returns to StateOriginal only after the drop succeeds; a failed drop
                // is logged and swallowed, which leaves StateBackedUp in place.
                BackupState = StateOriginal;
            }
            catch (System.Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to drop the backup table of '{0}'. Error: {1}", new System.String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
            }
        }

        public bool HasFlag(int flag)
        {
            return (flag & this.BackupState) > 0;
        }

        protected internal static SqlTable CreateBackupTable(SqlTable sqlTableName)
        {
            // For example, Orders becomes Orders_evdefen_backup_table_ in the same catalog and
            // schema.
            return new SqlTable(sqlTableName.GetCatalog(), sqlTableName.GetSchema(), sqlTableName.GetName() + "_evdefen_backup_table_");
        }

        public static readonly int StateOriginal = 1;
        public static readonly int StateBackedUp = 2;
    }
}
