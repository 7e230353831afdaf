// The Oracle flashback change captures that OracleConnector.CreateCaptureStrategy makes when LogMiner is not used, whose
// readable twins stand at the same place of 088's OracleProvider (ActiveRowsFlashback(access, operations, full
// watch), DeletedRowsFlashback(access), over FlashbackProviderBase; 087's ActiveFlagFlashbackReader/DeleteFlagFlashbackReader
// are the same): the replication SELECT of a table is rewritten as a VERSIONS BETWEEN SCN query over the table's SCN range
// (read from the table's versions on first use, the lower bound raised to the "version" value the statement compares,
// dropped after each read), refused when DBA_FLASHBACK_ARCHIVE_TABLES does not list the table ENABLED, a wildcard beside
// named columns refused; its rows read through ChangeResultSet, with the sync columns of OperationResultSet for
// FlashbackCaptureFull, the version and a _cdatasync_deleted flag for FlashbackCaptureBasic. Only rw, the rows of changes
// (CdcProviderBase's one member, the one QueryNormalization calls), is written.
using System;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class FlashbackCaptureBase : CdcProviderBase {
        /// <summary>A table's quoted qualified name (also the FROM of the flashback query) and its SCN range.</summary>
        protected internal sealed class TableVersions {
            public string TableName;
            public bool IsEnabled;
            public long MinimumVersion;
            public long CurrentVersion;
        }

        private readonly OracleConnector access;
        private readonly List<TableVersions> tables = new List<TableVersions>();

        protected FlashbackCaptureBase(OracleConnector access) {
            this.access = access;
        }

        protected internal abstract string BuildSelectQuery(TableVersions versions, ColumnInfo[] columns);

        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return ReadChanges(statement, parameters); }

        /// <summary>Without a SELECT the wrapper gets a null result and null columns, as the twin's.</summary>
        public virtual IResultSet ReadChanges(IDataStatement statement, QueryParameterCollection parameters) {
            IResultSet results = null;
            ColumnInfo[] columns = null;
            if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null) {
                SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
                SqlTable table = select.GetTable();
                TableVersions versions = GetVersions(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (versions == null || !versions.IsEnabled) {
                    throw new ConnectorException("OracleFlashBack", "The feature is disabled");
                }
                columns = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                SqlCollection<SqlColumn> selected = select.GetColumns();
                ColumnInfo[] meta = new ColumnInfo[selected.Size()];
                for (int i = 0; i < selected.Size(); i++) {
                    SqlColumn column = selected.Get(i);
                    if (column is SqlWildcardColumn) {
                        if (selected.Size() > 1) {
                            throw new ConnectorException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
                        }
                        meta = columns;
                    } else {
                        // A named column the table lacks leaves a null entry.
                        foreach (ColumnInfo info in columns) {
                            if (StringUtil.EqualsIgnoreCase(info.GetColumnName(), column.GetColumnName())) {
                                meta[i] = info;
                            }
                        }
                    }
                }
                SqlConditionNode criteria = select.GetCriteria();
                if (criteria != null) {
                    // The value compared with "version" becomes the lower bound; a text that is no number keeps the loaded one.
                    QueryParameter version = HashUtil.X(parameters, HashUtil.m(criteria, "version", false));
                    long minimum;
                    if (long.TryParse(version.GetValueAsString(), out minimum)) {
                        versions.MinimumVersion = minimum;
                    }
                }
                statement.SetQuery(new SQLQuery(SqlParser.Parse(BuildSelectQuery(versions, meta)), 1));
                results = access.ExecuteQuery(statement, null, 0);
                RemoveVersions(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            return new ChangeResultSet(results, columns);
        }

        /// <summary>The cached range of a table; on a miss its flashback status and SCN range are read and kept.</summary>
        private TableVersions GetVersions(string catalog, string schema, string table) {
            string name = QualifiedName(catalog, schema, table);
            TableVersions versions = tables.Find(t => StringUtil.EqualsIgnoreCase(t.TableName, name));
            if (versions == null) {
                versions = new TableVersions { TableName = name, IsEnabled = IsFlashbackEnabled(table) };
                LoadVersions(versions);
                tables.Add(versions);
            }
            return versions;
        }

        /// <summary>True only when DBA_FLASHBACK_ARCHIVE_TABLES lists the table ENABLED; a failed query is logged and counts as not enabled.</summary>
        private bool IsFlashbackEnabled(string table) {
            string found = "";
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("@p1", 16, table));
            parameters.Add(new QueryParameter("@p2", 16, "ENABLED"));
            Read(delegate {
                SqlCriteria name = new SqlCriteria(new SqlGeneralColumn("TABLE_NAME"), ComparisonType.EQUAL, new SqlValueExpression("@p1"));
                SqlCriteria status = new SqlCriteria(new SqlGeneralColumn("STATUS"), ComparisonType.EQUAL, new SqlValueExpression("@p2"));
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                columns.Add(new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME", null));
                SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
                select.SetTable(new SqlTable("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
                select.SetColumns(columns);
                select.AddCondition(new SqlCondition(name, SqlLogicalOperator.And, status));
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetStatement(select);
                return builder.Build();
            }, delegate (IResultSet rs) {
                if (rs.Next()) {
                    found = (string)rs.GetValue(0, 16);
                }
            }, parameters, false);
            return StringUtil.EqualsIgnoreCase(found, table);
        }

        /// <summary>The lowest and highest versions_startscn of the table's versions (0 when it has none); a failure is logged and thrown.</summary>
        private void LoadVersions(TableVersions versions) {
            Read(delegate {
                string text = "SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM " + versions.TableName + " versions between SCN MINVALUE AND MAXVALUE";
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetStatement(new SqlPassThroughStatement(new EvdeFen.Sql.SqlTokenizer(text), null));
                return builder.Build();
            }, delegate (IResultSet rs) {
                int minimum = Ordinal(rs, "MINIMUM_VERSION"), current = Ordinal(rs, "CURRENT_VERSION");
                if (rs.Next()) {
                    object value = minimum > -1 ? rs.GetValue(minimum, 12) : null;
                    if (value != null) {
                        versions.MinimumVersion = (long)value;
                    }
                    value = current > -1 ? rs.GetValue(current, 12) : null;
                    if (value != null) {
                        versions.CurrentVersion = (long)value;
                    }
                }
            }, null, true);
        }

        private void Read(Func<string> sql, Action<IResultSet> read, QueryParameterCollection parameters, bool rethrow) {
            IResultSet rs = null;
            IDataStatement statement = null;
            try {
                statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql()), 1));
                rs = access.ExecuteQuery(statement, parameters, 0);
                read(rs);
            } catch (Exception e) {
                access.LogQuery(StringUtil.CJ(e), 2);
                if (rethrow) {
                    throw;
                }
            } finally {
                try { if (rs != null) rs.Close(); } catch (Exception) { }
                try { if (statement != null) statement.Close(); } catch (Exception) { }
            }
        }

        private static int Ordinal(IResultSet rs, string name) {
            ColumnInfo[] metadata = rs.GetMetadata();
            for (int i = 0; i < metadata.Length; i++) {
                if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), name)) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Each part double-quoted, its quotes doubled, an empty catalog or schema left out: "HR"."EMP".</summary>
        private static string QualifiedName(string catalog, string schema, string table) {
            StringBuilder name = new StringBuilder();
            if (!StringUtil.IsNullOrEmpty(catalog)) name.Append('"').Append(catalog.Replace("\"", "\"\"")).Append("\".");
            if (!StringUtil.IsNullOrEmpty(schema)) name.Append('"').Append(schema.Replace("\"", "\"\"")).Append("\".");
            return name.Append('"').Append(table == null ? null : table.Replace("\"", "\"\"")).Append('"').ToString();
        }

        private void RemoveVersions(string catalog, string schema, string table) {
            string name = QualifiedName(catalog, schema, table);
            tables.RemoveAll(t => StringUtil.EqualsIgnoreCase(t.TableName, name));
        }

        /// <summary>The columns quoted and comma-separated, the shared FROM ... VERSIONS BETWEEN SCN range and the filter that keeps the
        /// newest live version of a row and every delete started after the lower bound.</summary>
        protected static string Columns(ColumnInfo[] columns) {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < columns.Length; i++) {
                text.Append(i > 0 ? ", " : "").Append('"').Append(columns[i].GetColumnName()).Append('"');
            }
            return text.ToString();
        }

        protected static string VersionsFrom(TableVersions versions) {
            return " FROM " + versions.TableName + " VERSIONS BETWEEN SCN " + versions.MinimumVersion + " AND " + versions.CurrentVersion
                + " where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or  (versions_operation = 'D')) "
                + " AND versions_startscn > " + versions.MinimumVersion;
        }
    }

    /// <summary>Inserts, updates and deletes with the active flag, the start time in GMT and, when asked, the operation.</summary>
    internal sealed class FlashbackCaptureFull : FlashbackCaptureBase {
        private readonly bool includeOperation;
        private readonly bool keepHistory;

        public FlashbackCaptureFull(OracleConnector access, bool includeOperation, bool keepHistory) : base(access) {
            this.includeOperation = includeOperation;
            this.keepHistory = keepHistory;
        }

        public override IResultSet ReadChanges(IDataStatement statement, QueryParameterCollection parameters) {
            return new OperationResultSet((ChangeResultSet)base.ReadChanges(statement, parameters), includeOperation, keepHistory);
        }

        protected internal override string BuildSelectQuery(TableVersions versions, ColumnInfo[] columns) {
            // The TO_CHAR mask uses HH24 to match the mask it is read back with.
            return "SELECT versions_startscn AS \"version\", " + Columns(columns) + ", CASE versions_operation when 'D' THEN 0 ELSE 1 END AS \"_cdatasync_active\", "
                + (includeOperation || keepHistory ? "versions_operation AS \"_cdatasync_operation\", " : "")
                + "FROM_TZ(TO_TIMESTAMP(TO_CHAR(versions_starttime, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS \"_cdatasync_start\""
                + VersionsFrom(versions);
        }
    }

    /// <summary>Each changed row with its start SCN as "version" and _cdatasync_deleted 1 for a delete.</summary>
    internal sealed class FlashbackCaptureBasic : FlashbackCaptureBase {
        public FlashbackCaptureBasic(OracleConnector access) : base(access) {
        }

        protected internal override string BuildSelectQuery(TableVersions versions, ColumnInfo[] columns) {
            return "SELECT versions_startscn AS \"version\", CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"_cdatasync_deleted\", " + Columns(columns) + VersionsFrom(versions);
        }
    }
}
