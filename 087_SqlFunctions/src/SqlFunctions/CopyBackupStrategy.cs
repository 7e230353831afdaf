/*
 * Backs up a table by creating a separate backup table and copying its rows into it. Restoring
 * empties the original, copies the rows back and then drops the backup. A failed step is logged
 * and rethrown, and BackupState changes only after a data copy succeeds.
 */
using System;

using EvdeFen.Sql;



namespace SqlFunctions
{
    internal sealed class CopyBackupStrategy : BackupStrategy
    {
        public CopyBackupStrategy(RealDbDataAccessBase provider, ILogger iLogger) : base(provider, iLogger)
        {
        }

        public override void BackupTable2(SqlTable sqlTableName)
        {
            // A second backup in a row does nothing until a restore or a drop resets the state.
            if (!this.HasFlag(StateOriginal))
            {
                return;
            }
            BackupTable = BackupStrategy.CreateBackupTable(sqlTableName);
            try
            {
                // The table returned by CreateTempTable replaces the derived name, so the later
                // copy, restore and drop all use the table the provider actually created.
                BackupTable = Provider.CreateTempTable(sqlTableName, BackupTable, true, null);
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to create the backup table of the '{0}' for backup. Error: {1}", new String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
                throw;
            }
            try
            {
                TableOperations.CopyTableData(Provider, sqlTableName, BackupTable);
                // The state is marked backed up only after the rows are copied; if creation or the
                // copy throws, it stays StateOriginal.
                BackupState = StateBackedUp;
            }
            catch (Exception ex2)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new String[]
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
                // Rows are deleted first so that copying back does not duplicate rows still
                // present in the original.
                TableOperations.DeleteAllRows(Provider, sqlTableName);
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to clear rows of the original table '{0}'. Error: {1}", new String[]
                    {
                        sqlTableName.GetFullName(),
                        StringUtil.QA(ex),
                        "SQL ",
                        "Transc"
                    }, "SQL ", "Transc");
                }
                throw;
            }
            try
            {
                TableOperations.CopyTableData(Provider, BackupTable, sqlTableName);
                // DropBackupTable swallows its own failures, so a failed drop does not abort the
                // restore, and the state is then set to StateOriginal either way.
                DropBackupTable(sqlTableName);
                BackupState = StateOriginal;
            }
            catch (Exception ex2)
            {
                if (Logger != null)
                {
                    Logger.Log(2, "", "[" + Provider.Mt() + "|Q-Id]\t[{2}|{3}] Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new String[]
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
    }
}
