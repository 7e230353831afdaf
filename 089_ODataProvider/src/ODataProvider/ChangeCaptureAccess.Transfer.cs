// ChangeCaptureAccess as the writer of a CACHE/REPLICATE result (IResultMapper, as 087's RealDbDataAccessBase is a
// BulkTransfer: QueryNormalization casts the data access to it), like 087's ApplyColumnTypeChanges and CreateCacheHandler.
// The subclasses name the write three ways (MapResult: DriverDataAccess, DatabricksDataAccess; ReadResult: DataAccessBase;
// AlterColumn: RedshiftDataAccess, where 087's OracleConnector and 088's twins override ApplyColumnTypeChanges with the
// same copy-and-downgrade of the options) and the writer's factory three ways (CreateLogger: DriverDataAccess, with its
// verbosity and temp-table mode; CreateMergeStrategy: OracleDatabaseMetadata; GetDialectOptions: RedshiftDataAccess, all
// where 087's twins override CreateCacheHandler): each name leads to the next, the last does the work. The write: a
// delegating access hands it to its parent; the writer is made once; the options are copied, the bulk insert (or, for
// deleted rows, bulk delete) capability recorded (aqg), the temp-table insert mode (4) tried first unless tracing, else
// the mode asked checked, its refusal thrown; with merge by the source key (j 1) the result's key columns are handed on.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess : IResultMapper {
        private IResultMapper mergeStrategy;

        public virtual ValueBuffer MapResult(IResultSet rows, SqlTable table, CacheOptions options) { return ReadResult(rows, table, options); }

        public virtual ValueBuffer ReadResult(IResultSet rows, SqlTable table, CacheOptions options) { return AlterColumn(rows, table, options); }

        public virtual ValueBuffer AlterColumn(IResultSet rows, SqlTable table, CacheOptions options) {
            ChangeCaptureAccess parent = GetDelegateAccess();
            if (parent != null) {
                return parent.MapResult(rows, table, options);
            }
            if (mergeStrategy == null) {
                mergeStrategy = CreateLogger();
            }
            MergeStrategyBase writer = (MergeStrategyBase)mergeStrategy;
            CacheOptions copy = options.N();
            string[] statements = GetCapabilities().capabilities;
            string bulk = copy.N(4) ? "BULKDELETE" : "BULKINSERT";
            copy.aqg = statements == null || Array.Exists(statements, s => StringUtil.EqualsIgnoreCase(s, bulk));
            writer.SetMode(options.g);
            int asked = writer.GetMode();
            bool applied = false;
            if (!copy.aqi) {
                Exception refused = ValidateTransferMode(4, copy);
                if (refused == null) {
                    writer.SetMode(4);
                    applied = true;
                } else {
                    copy.aqi = true;
                    y(LogLevelInfo, "Forced to apply the 'INCREMENTAL MODE' option. {0}", StringUtil.CJ(refused));
                }
            } else {
                writer.SetMode(0);
            }
            if (!applied) {
                Exception refused = ValidateTransferMode(asked, copy);
                if (refused != null) {
                    throw refused;
                }
            }
            if (options.j == 1) {
                // The result's key columns by name, an alias before its column's name.
                ItemList2<string> keys = new ItemList2<string>();
                ColumnInfo[] metadata = rows.GetMetadata();
                if (metadata != null) {
                    foreach (ColumnInfo column in metadata) {
                        if (column.GetIsKey()) {
                            keys.Add(column.GetColumnAlias() ?? column.GetColumnName());
                        }
                    }
                }
                copy.aqt = keys.ToArray();
            }
            return mergeStrategy.MapResult(rows, table, copy);
        }

        /// <summary>Why the cache database cannot write in a mode (null when it can): upsert, insert, temp-table insert and
        /// temp-table merge need their statements; deleted rows need DELETE; a backup needs rename (and copy) statements.</summary>
        protected internal Exception ValidateTransferMode(int mode, CacheOptions options) {
            if (options.N(2)) {
                switch (mode) {
                    case 2:
                        if (!IsCapabilitySupported(8)) return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
                        break;
                    case 3:
                        if (!IsCapabilitySupported(1)) return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
                        break;
                    case 4:
                        if (!HasCapability(7) || !IsCapabilitySupported(1)) return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
                        break;
                    default:
                        if (!HasCapability(5) || !IsCapabilitySupported(16)) return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
                        break;
                }
            }
            if (options.N(4) && !IsCapabilitySupported(4)) {
                return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
            }
            if (options.w != 0) {
                if (options.N(1) && options.C(1) && !HasCapability(6)) {
                    return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
                }
                if (options.N(2) && options.d(1) && (!HasCapability(5) || !IsCapabilitySupported(1))) {
                    return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
                }
            }
            return null;
        }

        protected internal virtual IResultMapper CreateLogger() { return CreateMergeStrategy(); }

        protected internal virtual IResultMapper CreateMergeStrategy() { return GetDialectOptions(); }

        /// <summary>The writer, its log level the connection's Verbosity (the error level when unset or not a number).</summary>
        protected internal virtual IResultMapper GetDialectOptions() {
            int level;
            if (!int.TryParse(DataConnection.GetConnectionProperty("Verbosity"), out level)) {
                level = ErrorLevel;
            }
            return new MergeStrategyBase(this, DataConnection.GetLogger(), level);
        }
    }
}
