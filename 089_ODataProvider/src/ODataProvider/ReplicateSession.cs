// ReplicateSession, what keeps REPLICATE's status table at its current layout (ReplicateStatementExecutor: the upgrade
// statement and the refusal of a table of an older layout), whose readable twin is 087's StatusTableManager with
// the layouts it knows (StatusTableVersion, StatusRow, StatusTableV1-V4) under the names its caller gives it: the
// constructor (connection, status database, options), H NeedsUpgrade (a status table of a known but older layout),
// S(statement, source, destination) UpdateStatus (an older table moved aside to EVDEFEN_SYNC_STATUS_BACKUP, the
// statement's row carried over to a current table: 1 when a row was carried, else 0). The four layouts are one class
// here, StatusLayout, by their columns: V1 TableName/LastModTime/LastRunTime/Status/Info (the rows affected read back
// from "Records affected: n" in Info), V2 with AffectedRows, V3 Source/Destination/Query and the rest (a row found by
// its query, source and destination), V4 the current one with _id and ReplicateId (a row found by the StatusIdentifier
// column). A field a layout does not hold is made as 087's makes it: the keys from the statement and the connection
// (StatusTable's), the query from the statement; a V3 row with no destination takes the connection's. The current
// table is made with the same columns as StatusTable makes it (087 builds V4's from its column list, the same columns).
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ReplicateSession {
        private const string STATUS_TABLE = "EVDEFEN_SYNC_STATUS";
        private const string STATUS_TABLE_BACKUP = "EVDEFEN_SYNC_STATUS_BACKUP";

        private readonly ODataConnection2 connection;
        private readonly IDataAccess dest;
        private readonly SqlTable tableRecent;
        private readonly SqlTable tableBackup;
        private readonly ReplicationOptions options;

        public ReplicateSession(ODataConnection2 connection, IDataAccess dest, ReplicationOptions options) {
            this.connection = connection;
            this.dest = dest;
            this.options = options;
            tableRecent = new SqlTable(connection.GetCacheCatalog(), connection.GetCacheSchema(), STATUS_TABLE);
            tableBackup = new SqlTable(connection.GetCacheCatalog(), connection.GetCacheSchema(), STATUS_TABLE_BACKUP);
        }

        public bool H() {
            StatusLayout layout = Layout(tableRecent);
            return layout != null && !layout.IsLatest;
        }

        public int S(SqlReplicateStatement statement, string source, string destination) {
            StatusLayout current = Layout(tableRecent);
            StatusLayout backup;
            if (current != null && !current.IsLatest) {
                StatusLayout oldBackup = Layout(tableBackup);
                if (oldBackup != null) {
                    oldBackup.DropTable();
                }
                try {
                    StatusTableSql.Run(dest, "ALTER TABLE " + SqlBuilder.CreateBuilder().BuildTable(tableRecent) + " RENAME TO [" + STATUS_TABLE_BACKUP + "]", null);
                    backup = current.On(tableBackup);
                    current = null;
                }
                catch (Exception e) {
                    throw new Exception("Failed to backup the old status row.", e);
                }
            }
            else {
                backup = Layout(tableBackup);
            }
            if (backup == null) {
                return 0;
            }
            object[] row;
            try {
                row = backup.FindRow(statement, source, destination);
            }
            catch (Exception e) {
                throw new Exception("Unable to query the status table.", e);
            }
            if (row == null) {
                return 0;
            }
            try {
                Dictionary<string, object> values = new Dictionary<string, object>();
                foreach (string name in StatusLayout.V4) {
                    values[name] = backup.GetField(name, row, statement);
                }
                if (current == null) {
                    current = StatusLayout.Latest(this, tableRecent);
                    current.CreateTable();
                    current.InsertRow(values);
                }
                else if (current.FindRow(statement, source, destination) != null) {
                    current.UpdateRow(values);
                }
                else {
                    current.InsertRow(values);
                }
            }
            catch (Exception e) {
                throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
            }
            return 1;
        }

        /// <summary>The layout of a table by its columns, none when it is missing, unreadable or of no known layout.</summary>
        private StatusLayout Layout(SqlTable table) {
            ColumnInfo[] columns;
            try {
                columns = dest.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            catch (Exception) {
                return null;
            }
            foreach (string[] names in StatusLayout.All) {
                if (StatusLayout.Matches(names, columns)) {
                    return new StatusLayout(this, table, names);
                }
            }
            return null;
        }

        internal sealed class StatusLayout {
            internal static readonly string[] V4 = { "_id", "ReplicateId", "Source", "Destination", "Query", "LastModTime", "LastRunTime", "Status", "Info", "AffectedRows", "Other" };
            internal static readonly string[] V3 = { "Source", "Destination", "Query", "LastModTime", "LastRunTime", "Status", "Info", "AffectedRows", "Other" };
            internal static readonly string[] V2 = { "TableName", "LastModTime", "LastRunTime", "Status", "Info", "AffectedRows" };
            internal static readonly string[] V1 = { "TableName", "LastModTime", "LastRunTime", "Status", "Info" };
            internal static readonly string[][] All = { V4, V3, V2, V1 };
            private static readonly int[] Types = { 16, 16, 16, 16, 16, 6, 6, 16, 16, 11, 16 };

            private readonly ReplicateSession owner;
            private readonly SqlTable table;
            private readonly string[] names;

            internal StatusLayout(ReplicateSession owner, SqlTable table, string[] names) {
                this.owner = owner;
                this.table = table;
                this.names = names;
            }

            internal static StatusLayout Latest(ReplicateSession owner, SqlTable table) { return new StatusLayout(owner, table, V4); }

            internal bool IsLatest { get { return names == V4; } }

            internal StatusLayout On(SqlTable other) { return new StatusLayout(owner, other, names); }

            /// <summary>The same number of columns, each of the table's among the layout's.</summary>
            internal static bool Matches(string[] names, ColumnInfo[] columns) {
                if (columns == null || columns.Length != names.Length) return false;
                foreach (ColumnInfo column in columns) {
                    if (Array.FindIndex(names, n => string.Equals(n, column.GetColumnName(), StringComparison.OrdinalIgnoreCase)) < 0) return false;
                }
                return true;
            }

            private bool ByReplicateId() { return string.Equals(owner.options.StatusIdentifier, "ReplicateId", StringComparison.OrdinalIgnoreCase); }

            internal void DropTable() {
                StatusTableSql.Run(owner.dest, "DROP TABLE " + SqlBuilder.CreateBuilder().BuildTable(table), null);
            }

            internal void CreateTable() {
                StatusTableSql.Run(owner.dest, "CREATE TABLE " + SqlBuilder.CreateBuilder("Sqlite").BuildTable(table) + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))", null);
            }

            /// <summary>The statement's row in this layout (its values in the layout's order), none when there is none; two rows are an error.</summary>
            internal object[] FindRow(SqlReplicateStatement s, string src, string dest) {
                string sql = "SELECT " + string.Join(", ", names) + " FROM " + table.GetFullName();
                QueryParameterCollection parameters = new QueryParameterCollection();
                if (names == V4) {
                    string replicateId = StatusTable.GetStatementKey(s);
                    bool byReplicateId = ByReplicateId();
                    sql += " WHERE " + (byReplicateId ? "ReplicateId" : "_id") + " = @p1";
                    parameters.Add(new QueryParameter("@p1", 16, byReplicateId ? replicateId : StatusTable.ComputeHash(replicateId, src, dest)));
                }
                else if (names == V3) {
                    string query = BackupSql(s);
                    if (src != null && dest != null) {
                        sql += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
                        parameters.Add(new QueryParameter("p1", 16, query));
                        parameters.Add(new QueryParameter("p2", 16, src));
                        parameters.Add(new QueryParameter("p3", 16, dest));
                    }
                    else if (src != null) {
                        sql += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
                        parameters.Add(new QueryParameter("p1", 16, query));
                        parameters.Add(new QueryParameter("p2", 16, src));
                    }
                    else {
                        sql += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
                        parameters.Add(new QueryParameter("p1", 16, query));
                    }
                }
                else {
                    sql += " WHERE TableName = @p1";
                    parameters.Add(new QueryParameter("@p1", 16, s.GetTable().GetName()));
                }
                return StatusTableSql.QuerySingleRow(owner.dest, sql, parameters);
            }

            /// <summary>A field of a row of this layout, made from the statement and the connection when the layout does not hold it.</summary>
            internal object GetField(string key, object[] row, SqlReplicateStatement statement) {
                int index = Array.IndexOf(names, key);
                if (key == "Destination" && index >= 0 && row[index] == null) {
                    return StatusTable.GetConnectionKey(owner.connection);
                }
                if (index >= 0) return row[index];
                switch (key) {
                    case "_id": return StatusTable.ComputeHash(StatusTable.GetStatementKey(statement), StatusTable.GetPropertiesKey(owner.connection), StatusTable.GetConnectionKey(owner.connection));
                    case "ReplicateId": return StatusTable.GetStatementKey(statement);
                    case "Source": return StatusTable.GetPropertiesKey(owner.connection);
                    case "Destination": return StatusTable.GetConnectionKey(owner.connection);
                    case "Query": return BackupSql(statement);
                    case "AffectedRows": return RecordsAffected((string)row[Array.IndexOf(names, "Info")]);
                    case "Other": return null;
                }
                throw new Exception("Unknown status table field.");
            }

            private static int RecordsAffected(string info) {
                const string RECORDS_AFFECTED = "Records affected: ";
                int loc = info == null ? -1 : info.IndexOf(RECORDS_AFFECTED);
                return loc < 0 ? 0 : StringUtil.Tk(info.Substring(loc + RECORDS_AFFECTED.Length), 0);
            }

            private static string BackupSql(SqlReplicateStatement s) {
                SqlReplicateStatement copy = (SqlReplicateStatement)s.Clone();
                copy.SetOptions(new SqlCollection<SqlCacheOption>());
                return StatusTable.ShortenQuery(StatusTable.BuildSql(copy));
            }

            internal void InsertRow(Dictionary<string, object> values) {
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                QueryParameterCollection parameters = Parameters(values, columns);
                SqlInsertStatement insert = new SqlInsertStatement((Dialect)null);
                insert.SetTable(table);
                insert.SetColumns(columns);
                StatusTableSql.Run(owner.dest, Sqlite(insert), parameters);
            }

            internal void UpdateRow(Dictionary<string, object> values) {
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                QueryParameterCollection parameters = Parameters(values, columns);
                string key = ByReplicateId() ? "ReplicateId" : "_id";
                string parameter = "p" + (parameters.Size() + 1);
                parameters.Add(new QueryParameter(parameter, 16, values[key]));
                SqlUpdateStatement update = new SqlUpdateStatement((Dialect)null);
                update.SetTable(table);
                update.SetColumns(columns);
                update.AddCondition(new SqlCriteria(new SqlGeneralColumn(key), ComparisonType.EQUAL, new SqlValueExpression("@" + parameter)));
                StatusTableSql.Run(owner.dest, Sqlite(update), parameters);
            }

            private static QueryParameterCollection Parameters(Dictionary<string, object> values, SqlCollection<SqlColumn> columns) {
                QueryParameterCollection parameters = new QueryParameterCollection();
                for (int n = 0; n < V4.Length; n++) {
                    columns.Add(new SqlGeneralColumn(V4[n], new SqlValueExpression("@p" + (n + 1))));
                    parameters.Add(new QueryParameter("p" + (n + 1), Types[n], values[V4[n]]));
                }
                return parameters;
            }

            private static string Sqlite(SqlStatement statement) {
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetBuildOptions(RebuildOptions.SQLite);
                return builder.Build(statement);
            }
        }
    }

    /// <summary>A statement run on a data access and closed, and a query of at most one row (087's StatusTableVersion.QuerySingleRow).</summary>
    internal static class StatusTableSql {
        internal static void Run(IDataAccess access, string sql, QueryParameterCollection parameters) {
            IDataStatement statement = null;
            IResultSet result = null;
            try {
                statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = access.ExecuteQuery(statement, parameters, 0);
            }
            finally {
                if (result != null) try { result.Close(); } catch (Exception) { }
                if (statement != null) try { statement.Close(); } catch (Exception) { }
            }
        }

        internal static object[] QuerySingleRow(IDataAccess access, string sql, QueryParameterCollection parameters) {
            IDataStatement statement = null;
            IResultSet result = null;
            try {
                statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = access.ExecuteQuery(statement, parameters, 0);
                if (!result.Next()) return null;
                object[] row = new object[result.GetMetadata().Length];
                for (int n = 0; n < row.Length; n++) row[n] = result.GetValue(n);
                if (result.Next()) throw new Exception("More than one record retrieved from Server.");
                return row;
            }
            finally {
                if (result != null) try { result.Close(); } catch (Exception) { }
                if (statement != null) try { statement.Close(); } catch (Exception) { }
            }
        }
    }
}
