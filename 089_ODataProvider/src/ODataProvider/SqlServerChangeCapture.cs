// SqlServerDataAccess's four change-capture sources (GetReplicationStrategy), whose readable twins are 090's (088's
// CdcReplicatorBase.cs holds the same four): CdcStrategy is 090's CdcQueryBuilder (the latest change of each key with a
// deleted flag), CdcBatchStrategy CdcTimestampedSource (every change with its operation, active flag and commit time, read
// through ChangeRowSet, 090's CdcResultSet), both over SqlServerCdcBase (090's CdcTableBase: the capture instance, LSN range
// and captured columns of sys.sp_cdc_help_change_data_capture); TrackingStrategy is ChangeTrackingQueryBuilder and
// TrackingBatchStrategy SyncChangeResultFactory, over SqlServerTrackingBase (090's ChangeTrackingBase: CHANGETABLE since a
// version). rw is 090's ExecuteSelect. Only what rw reaches is here; the LSN bounds and the version go as parameters.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class CdcInfo {
        public bool Enabled;
        public string CaptureInstance, MinLsn, MaxLsn;
        public string[] KeyColumns, Columns;
    }

    internal abstract class SqlServerCdcBase : CdcProviderBase {
        protected internal SqlServerDataAccess Context;
        private readonly Dictionary<string, CdcInfo> cache = new Dictionary<string, CdcInfo>();

        protected SqlServerCdcBase(SqlServerDataAccess context) { Context = context; }

        protected internal abstract string BuildChangeQuery(CdcInfo info, ItemList2<string> columns, ItemList2<string> keyColumns);

        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return ExecuteSelect(statement, parameters); }

        /// <summary>The capture instance, LSN range, key and captured columns of a table, cached by its bracketed name once a capture row is found.</summary>
        public CdcInfo GetCdcInfo(string catalog, string schema, string table) {
            IResultSet result = null;
            IDataStatement stmt = null;
            CdcInfo info = new CdcInfo();
            string key = BuildTableName(catalog, schema, table);
            try {
                if (!cache.ContainsKey(key)) {
                    TableInfo[] tables = Context.GetTables(catalog, schema, table, new string[] { "table" });
                    if (tables != null && tables.Length == 1) {
                        schema = tables[0].GetSchemaName();
                        table = tables[0].GetTableName();
                    }
                    SqlPassThroughStatement pts = new SqlPassThroughStatement(null);
                    pts.SetSqlText("sys.sp_cdc_help_change_data_capture");
                    QueryParameterCollection parameters = new QueryParameterCollection();
                    parameters.Add(new QueryParameter("@source_schema", schema));
                    parameters.Add(new QueryParameter("@source_name", table));
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetStatement(pts);
                    stmt = Context.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 4));
                    result = Context.ExecuteQuery(stmt, parameters, 0);
                    ColumnInfo[] meta = result.GetMetadata();
                    int start = IndexOf(meta, "start_lsn"), end = IndexOf(meta, "end_lsn"), instance = IndexOf(meta, "capture_instance");
                    int keyList = IndexOf(meta, "index_column_list"), columnList = IndexOf(meta, "captured_column_list");
                    // Only the first row is read: with several capture instances the first one stands.
                    if (result.Next()) {
                        info.Enabled = true;
                        if (instance >= 0 && result.GetValue(instance) != null) {
                            info.CaptureInstance = (string)result.GetValue(instance);
                        }
                        if (start >= 0 && result.GetValue(start) != null) {
                            info.MinLsn = "0x" + Convert.ToHexString((byte[])result.GetValue(start));
                        }
                        info.MaxLsn = end >= 0 && result.GetValue(end) != null ? "0x" + Convert.ToHexString((byte[])result.GetValue(end)) : FindEndLsn(info.CaptureInstance, info.MinLsn);
                        if (keyList >= 0 && result.GetValue(keyList) != null) {
                            info.KeyColumns = ((string)result.GetValue(keyList)).Split(',');
                        }
                        if (columnList >= 0 && result.GetValue(columnList) != null) {
                            info.Columns = ((string)result.GetValue(columnList)).Split(',');
                        }
                        cache[key] = info;
                    }
                }
            } catch (Exception e) {
                throw new ConnectorException("SQLServerCDC", "Get CDC info failed", e);
            } finally {
                if (result != null) {
                    result.Close();
                }
                if (stmt != null) {
                    stmt.Close();
                }
            }
            // A table without a capture row is not cached and gets the local, disabled instance.
            return cache.TryGetValue(key, out CdcInfo cached) ? cached : info;
        }

        /// <summary>The select rewritten to read the change table: a wildcard expanded to the captured columns (others dropped
        /// with a warning), a named column the capture does not record refused, the check column's value the lower LSN bound.</summary>
        public virtual IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters) {
            IResultSet result = null;
            if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null) {
                SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
                SqlTable table = select.GetTable();
                CdcInfo info = GetCdcInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!info.Enabled) {
                    throw new ConnectorException("SQLServerCDC", "The CDC feature is disabled");
                }
                TableInfo[] tables = Context.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] { "table" });
                if (tables == null || tables.Length != 1) {
                    throw new ConnectorException("[SQLServer CDC]", StringUtil.rf("The table {0} does not exist.", new object[] { table.GetName() }));
                }
                ColumnInfo[] allColumns = Context.GetColumns(null, tables[0].GetSchemaName(), tables[0].GetTableName(), null);
                SqlCollection<SqlColumn> selection = select.GetColumns();
                bool wildcard = selection.Size() == 1 && selection.Get(0) is SqlWildcardColumn;
                if (wildcard) {
                    selection.Clear();
                    foreach (ColumnInfo column in allColumns) {
                        selection.Add(new SqlGeneralColumn(column.GetColumnName()));
                    }
                }
                ItemList2<string> columns = null;
                if (selection.Size() > 0) {
                    columns = new ItemList2<string>(selection.Size());
                    foreach (SqlColumn column in selection) {
                        string name = column.GetColumnName() == null ? column.GetAlias() : column.GetColumnName();
                        if (info.Columns == null || Array.FindIndex(info.Columns, c => string.Equals(c, "[" + name + "]", StringComparison.OrdinalIgnoreCase)) == -1) {
                            if (!wildcard) {
                                throw new ConnectorException("SQLServerCDC", "The `" + name + "` column is a new column that does not exist in the SQLServer CDC captured columns. Please remove it from the selection statement or add DropExisting option to ReplicateOptions.");
                            }
                            Context.Log(ChangeCaptureAccess.WarningLevel, "SQLServerCDC WARNING: The `{0}` column is a new column that does not exist in the SQLServer CDC captured columns.", new object[] { name });
                        } else {
                            columns.Add(column.GetColumnName());
                        }
                    }
                }
                ItemList2<string> keyColumns = info.KeyColumns == null ? null : new ItemList2<string>(info.KeyColumns);
                SqlConditionNode criteria = select.GetCriteria();
                if (criteria != null) {
                    QueryParameter check = HashUtil.X(parameters, HashUtil.m(criteria, "_cdatasync_checkcolumn", false));
                    info.MinLsn = ValidateLsn(check.GetValueAsString());
                }
                string query = BuildChangeQuery(info, columns, keyColumns);
                statement.SetQuery(new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder().Build(SqlParser.Parse(query).GetStatement())), 1));
                result = Context.ExecuteQuery(statement, LsnParameters(info), 0);
                // The entry is dropped after every select, so the next one reads a fresh LSN range.
                cache.Remove(BuildTableName(table.GetCatalog(), table.GetSchema(), table.GetName()));
            }
            return result;
        }

        /// <summary>The range's bounds for @cdc_min_lsn and @cdc_max_lsn as binary values; an empty bound is left out of the query.</summary>
        private static QueryParameterCollection LsnParameters(CdcInfo info) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            if (!StringUtil.IsNullOrEmpty(info.MinLsn)) {
                parameters.Add(new QueryParameter("@cdc_min_lsn", 1, Convert.FromHexString(info.MinLsn.Substring(2))));
            }
            if (!StringUtil.IsNullOrEmpty(info.MaxLsn)) {
                parameters.Add(new QueryParameter("@cdc_max_lsn", 1, Convert.FromHexString(info.MaxLsn.Substring(2))));
            }
            return parameters;
        }

        /// <summary>" and __$start_lsn > @cdc_min_lsn and __$start_lsn &lt;= @cdc_max_lsn", each bound only when set.</summary>
        protected static void AppendLsnRange(StringBuilder query, CdcInfo info) {
            if (!StringUtil.IsNullOrEmpty(info.MinLsn)) {
                query.Append(" and __$start_lsn > @cdc_min_lsn");
            }
            if (!StringUtil.IsNullOrEmpty(info.MaxLsn)) {
                query.Append(" and __$start_lsn <= @cdc_max_lsn");
            }
        }

        /// <summary>[catalog].[schema].[table], the empty parts left out.</summary>
        protected internal string BuildTableName(string catalog, string schema, string table) {
            StringBuilder sb = new StringBuilder();
            if (!StringUtil.IsNullOrEmpty(catalog)) {
                sb.Append(Context.Ou(catalog)).Append(".");
            }
            if (!StringUtil.IsNullOrEmpty(schema)) {
                sb.Append(Context.Ou(schema)).Append(".");
            }
            return sb.Append(Context.Ou(table)).ToString();
        }

        protected string ColumnList(ItemList2<string> columns) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < columns.Count(); i++) {
                sb.Append(i > 0 ? ", " : "").Append(Context.Ou(columns.Get(i)));
            }
            return sb.ToString();
        }

        /// <summary>The newest start LSN of the change table when the help row gives no end_lsn; the start when the table is empty.</summary>
        private string FindEndLsn(string captureInstance, string startLsn) {
            IDataStatement stmt = null;
            IResultSet result = null;
            string endLsn = null;
            try {
                stmt = Context.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT max(__$start_lsn) FROM " + BuildTableName(null, "cdc", captureInstance + "_CT")), 1));
                result = Context.ExecuteQuery(stmt, new QueryParameterCollection(), 0);
                if (result.Next()) {
                    endLsn = result.GetValue(0) != null ? "0x" + Convert.ToHexString((byte[])result.GetValue(0)) : startLsn;
                }
            } catch (Exception e) {
                throw new ConnectorException("SqlServerCDC", "Failed to get the end position", e);
            } finally {
                if (result != null) {
                    result.Close();
                }
                if (stmt != null) {
                    stmt.Close();
                }
            }
            return endLsn;
        }

        private static string ValidateLsn(string lsn) {
            if (!StringUtil.IsNullOrEmpty(lsn) && !Regex.IsMatch(lsn, "^0x[0-9A-Fa-f]+$")) {
                throw new ConnectorException("SQLServerCDC", "Unsupported status value. Position: " + lsn);
            }
            return lsn;
        }

        internal static int IndexOf(ColumnInfo[] columns, string name) {
            return columns == null ? -1 : Array.FindIndex(columns, c => string.Equals(c.GetColumnName(), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    internal sealed class CdcStrategy : SqlServerCdcBase {
        public CdcStrategy(SqlServerDataAccess context) : base(context) { }

        /// <summary>The last change of each key (ROW_NUMBER over the key, newest first), with _cdatasync_deleted for operation 1;
        /// without key columns every change row of the range.</summary>
        protected internal override string BuildChangeQuery(CdcInfo info, ItemList2<string> columns, ItemList2<string> keyColumns) {
            string captureTable = BuildTableName(null, "cdc", info.CaptureInstance + "_CT");
            StringBuilder query = new StringBuilder("select convert(varchar(32), __$start_lsn, 1) as _cdatasync_checkcolumn, ");
            query.Append("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as _cdatasync_deleted, ").Append(ColumnList(columns)).Append(" from ");
            bool keyed = keyColumns != null && keyColumns.Count() > 0;
            if (keyed) {
                query.Append("(select *, ROW_NUMBER() over(partition by ");
                for (int i = 0; i < keyColumns.Count(); i++) {
                    query.Append(i > 0 ? ", " : "").Append(keyColumns.Get(i));
                }
                query.Append(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ");
            }
            query.Append(captureTable).Append(" where __$operation != 3");
            AppendLsnRange(query, info);
            if (keyed) {
                query.Append(") temp where temp.lastIndex = 1");
            }
            return query.ToString();
        }
    }

    internal sealed class CdcBatchStrategy : SqlServerCdcBase {
        private readonly bool includeDeleted, includeOperation;

        public CdcBatchStrategy(SqlServerDataAccess context, bool includeDeleted, bool includeOperation) : base(context) {
            this.includeDeleted = includeDeleted;
            this.includeOperation = includeOperation;
        }

        public override IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters) {
            return new ChangeRowSet(base.ExecuteSelect(statement, parameters), includeDeleted, includeOperation);
        }

        /// <summary>Every change row of the range with _cdatasync_operation (D, I or U, when asked), _cdatasync_active and
        /// _cdatasync_start, the commit time of cdc.lsn_time_mapping at the server's current offset.</summary>
        protected internal override string BuildChangeQuery(CdcInfo info, ItemList2<string> columns, ItemList2<string> keyColumns) {
            string captureTable = BuildTableName(null, "cdc", info.CaptureInstance + "_CT");
            StringBuilder query = new StringBuilder("select convert(varchar(32), __$start_lsn, 1) as _cdatasync_checkcolumn, ");
            query.Append(ColumnList(columns)).Append(", ");
            if (includeDeleted || includeOperation) {
                query.Append("cast ((CASE __$operation WHEN 1 THEN 'D' WHEN 2 THEN 'I' WHEN 3 THEN 'U' WHEN 4 THEN 'U' END) as VARCHAR) as _cdatasync_operation, ");
            }
            query.Append("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as _cdatasync_active, ");
            query.Append("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as _cdatasync_start");
            query.Append(" from ").Append(captureTable).Append(" join cdc.lsn_time_mapping on ").Append(captureTable).Append(".[__$start_lsn] = cdc.lsn_time_mapping.start_lsn ");
            query.Append("where __$operation != 3");
            AppendLsnRange(query, info);
            return query.ToString();
        }
    }

    /// <summary>090's CdcResultSet: the rows with _cdatasync_version (read from _cdatasync_checkcolumn) and the operation
    /// column's metadata when the operation is asked, else _cdatasync_end (always null), with the version too when deletes are.</summary>
    internal sealed class ChangeRowSet : IResultSet {
        private readonly IResultSet original;
        private readonly bool includeDeleted, includeOperation;
        private MetaInfo[] meta;
        private int[] mapper;
        private int endOrdinal = -1, operationOrdinal = -1, checkOrdinal = -1;

        public ChangeRowSet(IResultSet original, bool includeDeleted, bool includeOperation) {
            this.original = original;
            this.includeDeleted = includeDeleted;
            this.includeOperation = includeOperation;
        }

        public bool Previous() { return original.Previous(); }
        public bool Next() { return original.Next(); }
        public bool Absolute(int row) { return original.Absolute(row); }
        public void Close() { original.Close(); }

        public ColumnInfo[] GetMetadata() {
            if (meta != null) {
                return meta;
            }
            ColumnInfo[] columns = original.GetMetadata();
            string catalog = columns[0].GetCatalogName(), schema = columns[0].GetSchemaName(), table = columns[0].GetTableName(), alias = columns[0].GetTableAlias();
            bool versioned = includeOperation || includeDeleted;
            int size = columns.Length + (!includeOperation && includeDeleted ? 2 : 1);
            MetaInfo[] result = new MetaInfo[size];
            mapper = new int[size];
            if (includeOperation) {
                checkOrdinal = size - 1;
            } else {
                endOrdinal = columns.Length;
                checkOrdinal = includeDeleted ? columns.Length + 1 : -1;
            }
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo c = columns[i];
                result[i] = new MetaInfo(i, c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableName(), c.GetColumnName(), c.GetColumnName(), c.GetDataType(), c.GetBinaryDataType(),
                    c.GetColumnSize(), c.GetPrecision(), c.GetScale(), false, false, false, true, false, false, false, c.GetDescription(), c.GetReference(), InfoUtilities.GetExtraInfo(c));
                mapper[i] = i;
                if (versioned && string.Equals(c.GetColumnName(), "_cdatasync_operation")) {
                    operationOrdinal = i;
                } else if (versioned && string.Equals(c.GetColumnName(), "_cdatasync_checkcolumn")) {
                    mapper[checkOrdinal] = i;
                }
            }
            if (endOrdinal >= 0) {
                mapper[endOrdinal] = -1;
                result[endOrdinal] = Sync(endOrdinal, catalog, schema, table, alias, "_cdatasync_end", 6, 2);
            }
            if (versioned) {
                result[checkOrdinal] = Sync(mapper[checkOrdinal], catalog, schema, table, alias, "_cdatasync_version", 16, 100);
                result[operationOrdinal] = Sync(mapper[operationOrdinal], catalog, schema, table, alias, "_cdatasync_operation", 16, 100);
            }
            meta = result;
            return meta;
        }

        private static MetaInfo Sync(int ordinal, string catalog, string schema, string table, string alias, string name, int dataType, int size) {
            return new MetaInfo(ordinal, catalog, schema, table, alias, name, name, dataType, 0, size, 0, 0, false, false, false, true, false, false, false, null, null, null);
        }

        public object GetValue(int index) { return GetValue(index, -99); }
        /// <summary>_cdatasync_end is always null; every other column is read through mapper, so GetMetadata runs first.</summary>
        public object GetValue(int index, int targetType) { return index == endOrdinal ? null : original.GetValue(mapper[index], targetType); }
        public int GetColumnCount() { return meta != null ? meta.Length : 0; }
        public int GetRowsAffected() { return original.GetRowsAffected(); }
        public void AddNextPageWatcher(INextPageWatcher watcher) { original.AddNextPageWatcher(watcher); }
    }

    internal abstract class SqlServerTrackingBase : CdcProviderBase {
        /// <summary>090's TrackingTableInfo: the bracketed name, the object id (-1 when not tracked) and the version range.</summary>
        protected internal sealed class TrackingInfo {
            public string QualifiedName;
            public int ObjectId;
            public long MinValidVersion, CurrentVersion;
        }

        private readonly SqlServerDataAccess connection;
        private readonly List<TrackingInfo> cache = new List<TrackingInfo>();

        protected SqlServerTrackingBase(SqlServerDataAccess connection) { this.connection = connection; }

        /// <summary>The query over CHANGETABLE(CHANGES table, @ct_version).</summary>
        protected internal abstract string BuildTrackingQuery(TrackingInfo info, ColumnInfo[] columns);

        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return ExecuteSelect(statement, parameters); }

        /// <summary>The select rewritten over the table's changes since the check column's version (the table's minimum valid
        /// version without one); a wildcard beside named columns is refused.</summary>
        public virtual IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters) {
            IResultSet result = null;
            if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null) {
                SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
                SqlTable table = select.GetTable();
                TrackingInfo info = GetInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (info == null || info.ObjectId <= 0) {
                    throw new ConnectorException("SQLServerCT", "The feature is disabled");
                }
                SqlConditionNode criteria = select.GetCriteria();
                if (criteria != null) {
                    QueryParameter check = HashUtil.X(parameters, HashUtil.m(criteria, "_cdatasync_checkcolumn", false));
                    info.MinValidVersion = StringUtil.Td(check.GetValueAsString(), info.MinValidVersion);
                }
                SqlCollection<SqlColumn> selection = select.GetColumns();
                ColumnInfo[] allColumns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                ColumnInfo[] selected = new ColumnInfo[selection.Size()];
                for (int i = 0; i < selection.Size(); i++) {
                    SqlColumn column = selection.Get(i);
                    if (column is SqlWildcardColumn) {
                        if (selection.Size() > 1) {
                            throw new ConnectorException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
                        }
                        selected = allColumns;
                    } else {
                        foreach (ColumnInfo c in allColumns) {
                            if (string.Equals(c.GetColumnName(), column.GetColumnName())) {
                                selected[i] = c;
                            }
                        }
                    }
                }
                statement.SetQuery(new SQLQuery(SqlParser.Parse(BuildTrackingQuery(info, selected)), 1));
                QueryParameterCollection version = new QueryParameterCollection();
                version.Add(new QueryParameter("@ct_version", 12, info.MinValidVersion));
                result = connection.ExecuteQuery(statement, version, 0);
                // The entry GetInfo cached (the one of this key) is dropped, so the next select reads fresh versions.
                cache.Remove(info);
            }
            return result;
        }

        /// <summary>The table's tracking info, cached by its bracketed name: its object id in sys.change_tracking_tables and its versions.</summary>
        private TrackingInfo GetInfo(string catalog, string schema, string table) {
            string key = ObjectKey(catalog, schema, table);
            TrackingInfo info = cache.Find(x => string.Equals(x.QualifiedName, key));
            if (info != null) {
                return info;
            }
            info = new TrackingInfo { QualifiedName = key, ObjectId = -1 };
            IResultSet result = null;
            IDataStatement stmt = null;
            try {
                string fullName = SqlTable.CreateBuilder(catalog, schema, table).Build().GetFullName();
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@ct_table", fullName));
                stmt = connection.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID(@ct_table)"), 1));
                result = connection.ExecuteQuery(stmt, parameters, 0);
                if (result.Next()) {
                    info.ObjectId = (int)result.GetValue(0, 11);
                }
            } catch (Exception e) {
                connection.LogMessage(e.ToString(), 5);
            } finally {
                Close(result, stmt);
            }
            result = null;
            stmt = null;
            try {
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@p1", 11, info.ObjectId));
                stmt = connection.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT min_valid_version AS MINIMUM_VERSION, CHANGE_TRACKING_CURRENT_VERSION() AS CURRENT_VERSION FROM sys.change_tracking_tables WHERE object_id = @p1"), 1));
                result = connection.ExecuteQuery(stmt, parameters, 0);
                ColumnInfo[] meta = result.GetMetadata();
                int min = SqlServerCdcBase.IndexOf(meta, "MINIMUM_VERSION"), current = SqlServerCdcBase.IndexOf(meta, "CURRENT_VERSION");
                if (result.Next()) {
                    object value = min > -1 ? result.GetValue(min, 12) : null;
                    if (value != null) {
                        info.MinValidVersion = (long)value;
                    }
                    value = current > -1 ? result.GetValue(current, 12) : null;
                    if (value != null) {
                        info.CurrentVersion = (long)value;
                    }
                }
            } catch (Exception e) {
                connection.LogMessage(e.ToString(), 5);
            } finally {
                Close(result, stmt);
            }
            cache.Add(info);
            return info;
        }

        private static void Close(IResultSet result, IDataStatement stmt) {
            try {
                if (result != null) {
                    result.Close();
                }
            } catch (Exception) {
            }
            try {
                if (stmt != null) {
                    stmt.Close();
                }
            } catch (Exception) {
            }
        }

        /// <summary>[catalog].[schema].[table], a ] in a name doubled, the empty parts left out.</summary>
        private static string ObjectKey(string catalog, string schema, string table) {
            StringBuilder sb = new StringBuilder();
            if (!StringUtil.IsNullOrEmpty(catalog)) {
                sb.Append("[").Append(catalog.Replace("]", "]]")).Append("].");
            }
            if (!StringUtil.IsNullOrEmpty(schema)) {
                sb.Append("[").Append(schema.Replace("]", "]]")).Append("].");
            }
            return sb.Append("[").Append(table == null ? null : table.Replace("]", "]]")).Append("]").ToString();
        }

        /// <summary>The key columns from the change table [B], the others from the table [A], joined on the keys; a ] doubled in a column name.</summary>
        protected static void AppendColumns(StringBuilder select, StringBuilder keyJoin, ColumnInfo[] columns) {
            foreach (ColumnInfo column in columns) {
                string name = column.GetColumnName().Replace("]", "]]");
                if (column.GetIsKey()) {
                    select.Append("[B].[").Append(name).Append("], ");
                    keyJoin.Append(keyJoin.Length > 0 ? " AND " : "").Append("[A].[").Append(name).Append("] = [B].[").Append(name).Append("]");
                } else {
                    select.Append("[A].[").Append(name).Append("], ");
                }
            }
        }
    }

    internal sealed class TrackingStrategy : SqlServerTrackingBase {
        public TrackingStrategy(SqlServerDataAccess connection) : base(connection) { }

        protected internal override string BuildTrackingQuery(TrackingInfo info, ColumnInfo[] columns) {
            StringBuilder select = new StringBuilder("SELECT [B].[SYS_CHANGE_VERSION] AS _cdatasync_checkcolumn, CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS _cdatasync_deleted, ");
            StringBuilder keyJoin = new StringBuilder();
            AppendColumns(select, keyJoin, columns);
            select.Length = select.Length - 2;
            select.Append(" FROM CHANGETABLE(CHANGES ").Append(info.QualifiedName).Append(", @ct_version) AS [B]");
            return select.Append(" LEFT OUTER JOIN ").Append(info.QualifiedName).Append(" AS [A] ON ").Append(keyJoin).ToString();
        }
    }

    internal sealed class TrackingBatchStrategy : SqlServerTrackingBase {
        private readonly bool showUpdateOperation, showVersion;

        public TrackingBatchStrategy(SqlServerDataAccess connection, bool showUpdateOperation, bool showVersion) : base(connection) {
            this.showUpdateOperation = showUpdateOperation;
            this.showVersion = showVersion;
        }

        public override IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters) {
            return new ChangeRowSet(base.ExecuteSelect(statement, parameters), showUpdateOperation, showVersion);
        }

        /// <summary>The changes with _cdatasync_active, _cdatasync_operation (when asked) and _cdatasync_start, the commit time
        /// of sys.dm_tran_commit_table (its last row of each commit).</summary>
        protected internal override string BuildTrackingQuery(TrackingInfo info, ColumnInfo[] columns) {
            StringBuilder select = new StringBuilder("SELECT [B].[SYS_CHANGE_VERSION] AS _cdatasync_checkcolumn, ");
            StringBuilder keyJoin = new StringBuilder();
            AppendColumns(select, keyJoin, columns);
            select.Append("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS _cdatasync_active, ");
            if (showUpdateOperation || showVersion) {
                select.Append("[B].[SYS_CHANGE_OPERATION] AS _cdatasync_operation, ");
            }
            select.Append("TODATETIMEOFFSET([B].[commit_time], 0) AS _cdatasync_start");
            select.Append(" FROM (SELECT * FROM CHANGETABLE(CHANGES ").Append(info.QualifiedName).Append(", @ct_version) AS [C] JOIN ");
            select.Append("(SELECT commit_ts, xdes_id, commit_time, ROW_NUMBER() OVER (PARTITION BY commit_ts ORDER BY xdes_id DESC) AS RowNum FROM sys.dm_tran_commit_table) AS [D]");
            select.Append("ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts] WHERE [D].RowNum = 1) AS [B]");
            return select.Append(" LEFT OUTER JOIN ").Append(info.QualifiedName).Append(" AS [A] ON ").Append(keyJoin).ToString();
        }
    }
}
