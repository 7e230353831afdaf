// The merges of a change-capture staging table into its target (Manager.cs's CdcTransfer.MergeRows), 087's
// RealDbDataAccessBase's merges under the short names CdcTransfer calls where 087's CdcBulkTransfer calls the readable ones,
// in the same order: n MergeUpdatedRows (the newest row of each key, by the operation column, merged), q
// MergeInsertedAndUpdatedRows (the same among the rows not deleted) and d MergeDeletedRows (the target's rows of the
// deleted keys flagged _cdatasync_deleted), f and g the same two from a source without an operation column. The key
// columns are the target's (087 takes them from the options' dialect settings when the database logs, which 089's
// options do not carry); the pieces are ChangeCaptureAccess's: GetTableIdentifier (087's GetHashSuffix), DropTempTable
// (DropTable), CreateTempTable with a select (CreateTempTableAs), CreateTempTableWithIndex (GetDeletedRowTable),
// BuildUpdateFlagSql (BuildUpdateJoin), MergeTable (MergeRows), Va (TruncateTableName).
using System;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public void n(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) { MergeUpdatedRows(staging, stagingColumns, operationColumn, target, options); }
        public void q(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) { MergeInsertedAndUpdatedRows(staging, stagingColumns, operationColumn, target, options); }
        public void d(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) { MergeDeletedRows(staging, stagingColumns, operationColumn, target, options); }
        public void f(SqlTable source, SqlTable target, CacheOptions options) { MergeInsertedAndUpdatedRowsFromSource(source, target, options); }
        public void g(SqlTable source, SqlTable target, CacheOptions options) { MergeDeletedRowsFromSource(source, target, options); }

        public virtual void MergeUpdatedRows(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) {
            ItemList2<string> keys = QuotedKeys(target);
            string latest = NewestRows(staging, stagingColumns, operationColumn, keys, null, false);
            SqlTable temp = new SqlTable(target.GetCatalog(), target.GetSchema(), "t_temp_all_rows_" + GetTableIdentifier(target.GetCatalog(), target.GetSchema(), target.GetName()));
            MergeThrough(temp, latest, keys, target, options, "Failed to merge table rows, error: ");
        }

        public virtual void MergeInsertedAndUpdatedRows(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) {
            ItemList2<string> keys = QuotedKeys(target);
            string latest = NewestRows(staging, stagingColumns, operationColumn, keys, " S WHERE S." + QuoteIdentifier("_cdatasync_deleted") + " = " + ConvertValue(false, 3, 0).ToString(), false);
            SqlTable temp = Va(new SqlTable(target.GetCatalog(), target.GetSchema(), "t_temp_insert_update_" + GetTableIdentifier(target.GetCatalog(), target.GetSchema(), target.GetName())), true);
            MergeThrough(temp, latest, keys, target, options, "Failed to merge the insert and update rows, error: ");
        }

        public virtual void MergeDeletedRows(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, SqlTable target, CacheOptions options) {
            ItemList2<string> keys = QuotedKeys(target);
            string flag = QuoteIdentifier("_cdatasync_deleted");
            string deleted = NewestRows(staging, stagingColumns, operationColumn, keys, null, true) + " AND B." + flag + " = " + ConvertValue(true, 3, 0).ToString();
            FlagDeleted(target, flag, deleted, keys);
        }

        public virtual void MergeInsertedAndUpdatedRowsFromSource(SqlTable source, SqlTable target, CacheOptions options) {
            SqlCollection<SqlColumn> all = new SqlCollection<SqlColumn>();
            all.Add(new SqlWildcardColumn());
            string rows = SelectByDeletedFlag(source, all, false);
            ItemList2<string> keys = QuotedKeys(target);
            SqlTable temp = Va(new SqlTable(target.GetCatalog(), target.GetSchema(), "t_temp_insert_update_" + GetTableIdentifier(target.GetCatalog(), target.GetSchema(), target.GetName())), true);
            MergeThrough(temp, rows, keys, target, options, "Failed to merge the insert and update rows, error: ");
        }

        public virtual void MergeDeletedRowsFromSource(SqlTable source, SqlTable target, CacheOptions options) {
            ItemList2<string> keys = new ItemList2<string>();
            SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo column in GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName())) {
                if (column.GetIsKey()) {
                    keyColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
                    keys.Add(QuoteIdentifier(column.GetColumnName()));
                }
            }
            FlagDeleted(target, "_cdatasync_deleted", SelectByDeletedFlag(source, keyColumns, true), keys);
        }

        /// <summary>The target's key columns, quoted.</summary>
        private ItemList2<string> QuotedKeys(SqlTable target) {
            ItemList2<string> keys = new ItemList2<string>();
            foreach (ColumnInfo column in GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName())) {
                if (column.GetIsKey()) {
                    keys.Add(QuoteIdentifier(column.GetColumnName()));
                }
            }
            return keys;
        }

        /// <summary>"SELECT B.columns FROM (SELECT keys, MAX(op) op FROM staging [filter] GROUP BY keys) A INNER JOIN staging B ON
        /// A.op = B.op AND A.key = B.key ...": the newest staged row of each key, without the operation column unless it is kept.</summary>
        private string NewestRows(SqlTable staging, ColumnInfo[] stagingColumns, string operationColumn, ItemList2<string> keys, string filter, bool keepOperation) {
            string table = BuildTableName(staging);
            string operation = QuoteIdentifier(operationColumn);
            StringBuilder select = new StringBuilder("SELECT ");
            bool first = true;
            foreach (ColumnInfo column in stagingColumns) {
                if (keepOperation || !column.GetColumnName().Equals(operationColumn)) {
                    select.Append(first ? "" : ", ").Append("B.").Append(QuoteIdentifier(column.GetColumnName()));
                    first = false;
                }
            }
            select.Append(" FROM (SELECT ").Append(string.Join(", ", keys)).Append(", MAX(").Append(operation).Append(") ").Append(operation).Append(" FROM ").Append(table).Append(filter ?? "")
                .Append(" GROUP BY ").Append(string.Join(", ", keys)).Append(") A INNER JOIN ").Append(table).Append(" B ON A.").Append(operation).Append(" = B.").Append(operation);
            foreach (string key in keys) {
                select.Append(" AND A.").Append(key).Append(" = B.").Append(key);
            }
            return select.ToString();
        }

        /// <summary>The rows staged in a temporary table keyed as the target, merged into the target, the temporary table
        /// dropped afterwards (a failed drop ignored).</summary>
        private void MergeThrough(SqlTable temp, string select, ItemList2<string> keys, SqlTable target, CacheOptions options, string failure) {
            DropTempTable(temp, true);
            CreateTempTable(temp, select, string.Join(", ", keys), true);
            try {
                MergeTable(temp, target, options);
            } catch (Exception e) {
                throw new ConnectorException("[CDC Destination]", failure + StringUtil.CJ(e), e);
            } finally {
                try {
                    DropTempTable(temp, true);
                } catch (Exception) {
                }
            }
        }

        /// <summary>The target's rows of the keys the query gives flagged deleted, through a keyed temporary table when the
        /// database makes one, else the query inline.</summary>
        private void FlagDeleted(SqlTable target, string flag, string query, ItemList2<string> keys) {
            SqlTable deleted = CreateTempTableWithIndex(target, query, keys);
            if (deleted != null) {
                deleted = Va(deleted, true);
            }
            string sql = BuildUpdateFlagSql(target, flag, deleted != null ? BuildTableName(deleted) : query, keys);
            try {
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            } catch (Exception e) {
                throw new ConnectorException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.CJ(e), e);
            } finally {
                try {
                    if (deleted != null) {
                        DropTempTable(deleted, true);
                    }
                } catch (Exception) {
                }
            }
        }

        /// <summary>SELECT columns FROM source WHERE _cdatasync_deleted = the database's true or false, in its dialect.</summary>
        private string SelectByDeletedFlag(SqlTable source, SqlCollection<SqlColumn> columns, bool deleted) {
            Dialect dialect = aox.GetDialect();
            SqlSelectStatement select = new SqlSelectStatement(dialect);
            select.SetColumns(columns);
            select.SetTable(source);
            select.SetCriteria(new SqlCriteria(new SqlGeneralColumn("_cdatasync_deleted"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.BOOLEAN, StringUtil.NC(ConvertValue(deleted, 3, 0)))));
            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetStatement(select);
            return builder.Build();
        }
    }
}
