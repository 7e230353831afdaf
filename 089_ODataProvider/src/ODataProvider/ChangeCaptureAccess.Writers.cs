// ChangeCaptureAccess's members under the short names the cache writers call (Manager.cs's TempTableTransfer, CdcTransfer
// and UpsertTransfer, DirectInsertWriter, TempTableInsertWriter, DuplicateUpdateWriter, DeleteWriter, CopyBackupStrategy),
// each the member of 087's RealDbDataAccessBase that 087's twin strategies (TempTableBulkTransfer, CdcBulkTransfer,
// UpsertBulkTransfer, BulkInsertStrategy, TempTableInsertStrategy, DuplicateUpdateStrategy, DeleteStrategy, BulkTransferBase)
// call at the same places: rY/rI PreWrite/PostWrite (around a load); m the dialect (GetDialect) and its OVn (087's lS:
// the dialect checks a text's length against its column, true by default); Mq a data adapter of the cache database's
// provider whose RowUpdated event is heard (087's OnRowUpdated: the rows affected and the failed rows' messages, which u
// gives: 087's L) and Of its release; rD a command's time-out; OF a value for the cache database (ConvertValue) with its
// flags ank (invalid dates replaced, 087's ReplaceInvalidDatesFlag where Manager.cs sets ank; SqlServerDataAccess reads it
// as NullInvalidDatesFlag) and anl (a bulk copy runs, 087's akb, ConversionFlag4; SqlServerDataAccess's TimeAsStringFlag);
// Va a table's name cut to the identifier length (087's instance TruncateTableName); FO the bulk copier
// (CreateCacheResult: none here, as 087's base; BulkCopyWriter its contract, 087's BulkCopier: FJ its table, Fq its
// columns, qa its table's name, Fe its transaction, Fc the rows); e a temporary table after a table (CreateTempTable);
// bq a statement's text (BuildStatement); OG and Ob the merges by key and plain (MergeRowsByKey/MergeRows: SyncTable and
// MergeTable here); L and rL the upsert command and a row of its parameters (PrepareUpsertCommand/SetUpsertParameters:
// CreateUpsertCommand and AddRow here); StringUtil.CT an exception's stack trace (087's Qw).
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public static readonly int ank = 1;
        public static readonly int anl = 4;
        public static int NullInvalidDatesFlag { get { return ank; } }
        public static int TimeAsStringFlag { get { return anl; } }

        private int updatedRowCount;
        private StringBuilder updateErrors;
        private Delegate rowUpdated;

        public void rY(SqlTable table, CacheOptions options) { PreWrite(table, options); }
        public void rI(SqlTable table, CacheOptions options) { PostWrite(table, options); }

        public ProviderResult m() { return aox; }

        /// <summary>A data adapter of the cache database's provider; its RowUpdated event (each provider declares its own)
        /// is heard, the count of rows and the messages of failed rows starting anew.</summary>
        public DbDataAdapter Mq() {
            string providerName = Property("providername", "cacheprovider");
            DbDataAdapter adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
            try {
                EventInfo updated = adapter.GetType().GetEvent("RowUpdated");
                if (updated != null) {
                    rowUpdated = Delegate.CreateDelegate(updated.EventHandlerType, this, typeof(ChangeCaptureAccess).GetMethod("OnRowUpdated", BindingFlags.Instance | BindingFlags.NonPublic));
                    updated.AddEventHandler(adapter, rowUpdated);
                }
            } catch (Exception e) {
                // A failure to hear the event is only logged: the adapter works, its row errors are not collected.
                y(DebugLevel, "Adding Event has failed. ERROR: {0}", e.Message);
            }
            updatedRowCount = 0;
            updateErrors = null;
            return adapter;
        }

        public void Of(DbDataAdapter adapter) {
            try {
                EventInfo updated = adapter.GetType().GetEvent("RowUpdated");
                if (updated != null && rowUpdated != null) {
                    updated.RemoveEventHandler(adapter, rowUpdated);
                }
            } catch (Exception e) {
                y(DebugLevel, "Removing Event has failed. ERROR: {0}", e.Message);
            }
            adapter.Dispose();
        }

        private void OnRowUpdated(object sender, RowUpdatedEventArgs e) {
            updatedRowCount += e.RecordsAffected;
            if (e.Errors != null) {
                if (updateErrors == null) {
                    updateErrors = new StringBuilder();
                }
                updateErrors.Append(ErrorFactory.Format("Updating Row is failed. ERROR: {0}, AffectedCount: {1}", e.Errors.Message, updatedRowCount.ToString()));
            }
        }

        /// <summary>The messages of the rows the adapter failed to write, null when none failed.</summary>
        public string u() { return updateErrors == null ? null : updateErrors.ToString(); }

        public void rD(DbCommand command, int timeout) { command.CommandTimeout = timeout; }

        public object OF(object value, int dataType, int flags) { return ConvertValue(value, dataType, flags); }

        public SqlTable Va(SqlTable table, bool temporary) { return maxIdentifierLength > 0 ? TruncateTableName(table, maxIdentifierLength) : table; }

        public virtual BulkCopyWriter FO(CacheOptions options) {
            ChangeCaptureAccess parent = GetDelegateAccess();
            return parent != null ? parent.FO(options) : null;
        }

        public SqlTable e(SqlTable table, SqlTable temp, bool dropExisting, CacheOptions options) { return CreateTempTable(table, temp, dropExisting, options); }

        public string bq(SqlStatement statement) { return BuildStatement(statement); }

        public void OG(SqlTable source, SqlTable target, CacheOptions options) { SyncTable(source, target, options); }
        public void Ob(SqlTable source, SqlTable target, CacheOptions options) { MergeTable(source, target, options); }

        public DbCommand L(SqlTable table, ColumnInfo[] columns, int[] indexes, out DataTable parameters) { return CreateUpsertCommand(table, columns, indexes, out parameters); }
        public void rL(DataTable parameters, object[] values) { AddRow(parameters, values); }
    }

    internal abstract partial class ProviderResult {
        public virtual bool OVn() { return true; }
    }

    internal abstract partial class BulkCopyWriter {
        public abstract void FJ(SqlTable table);
        public abstract void Fq(ColumnInfo[] columns);
        public abstract string qa();
        public abstract void Fe(DbTransaction transaction);
        public abstract void Fc(DataTable rows);
    }

    public static partial class StringUtil {
        public static string CT(Exception e) { return e.StackTrace; }
    }
}
