/*
 * Backs up a table by renaming it to its derived backup name. Restoring drops whatever now holds
 * the original name and renames the backup back. No data is copied, so between backup and restore
 * the original name is free. BackupTable is never assigned here, so DropBackupTable derives the
 * name itself.
 */
using EvdeFen.Sql;



namespace SqlFunctions
{
    internal sealed class RenameBackupStrategy : BackupStrategy
    {
        public RenameBackupStrategy(RealDbDataAccessBase provider, ILogger iLogger) : base(provider, iLogger)
        {
        }

        public override void BackupTable2(SqlTable sqlTableName)
        {
            if (!this.HasFlag(StateOriginal))
            {
                return;
            }
            SqlTable backupTable = CreateBackupTable(sqlTableName);
            try
            {
                // Any earlier table under the backup name is dropped first so the rename does not
                // collide; a failed drop is only logged and the rename is still tried.
                TableOperations.DropTable(Provider, backupTable);
            }
            catch (System.Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(5, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for backup. Error: {1}", new System.String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
            }
            try
            {
                TableOperations.RenameTable(Provider, sqlTableName, backupTable);
                // The state changes only after the rename succeeds; a failed rename is rethrown
                // with the state left at StateOriginal.
                BackupState = StateBackedUp;
            }
            catch (System.Exception ex2)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to rename the table '{0}' for backup. Error: {1}", new System.String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex2),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
                throw;
            }
        }

        public override void RestoreTable(SqlTable sqlTableName)
        {
            if (!this.HasFlag(StateBackedUp))
            {
                return;
            }
            try
            {
                // The table now under the original name is dropped so the backup can take the name
                // back. A failure here is rethrown, and the backup stays as it is.
                TableOperations.DropTable(Provider, sqlTableName);
            }
            catch (System.Exception ex2)
            {
                if (Logger != null)
                {
                    Logger.Log(5, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for restoration. Error: {1}", new System.String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex2),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
                throw;
            }
            // The backup name is derived the same way as during backup, since this class does not
            // keep it.
            SqlTable backupTable = CreateBackupTable(sqlTableName);
            try
            {
                TableOperations.RenameTable(Provider, backupTable, sqlTableName);
                // The state returns to StateOriginal only once the backup holds the original name
                // again.
                BackupState = StateOriginal;
            }
            catch (System.Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new System.String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
                throw;
            }
        }
    }
}
