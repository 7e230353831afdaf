// The NoTableSelectListItem rule of PushdownStrategy.CreateStrategy, whose readable twin is 088's first-commit
// EmptySelectListRewriter (the rule 088's CreateRewriter gives the same rank): the select-list items the service can run
// go into a nested query, the items it cannot run are added over it in the outer query; a nested query left with no
// columns reads the key columns of its first source table (088's SelectRewriter2.GetKeyColumns: the key columns, else
// the first column that is not a pseudo column, else the first), which the outer query does not show. Under 089's names:
// the analyzer's GetRankedItems and GetStatement3, the strategy's ColumnMap (088's ExpressionColumnMap: AddColumns
// Record, GetColumns Lookup), CollectServerColumns, MakeUniqueAlias and CreateNestedSelect (088's WrapInSelectAll),
// DebugLog (088's DataAccessBase3 trace). 088 wraps both queries in its TrackedSelectStatement, whose modes its callers
// name otherwise than it declares them; they are plain SELECT statements here, as JoinRule's are.
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class NoTableSelectListRule : DefaultRule {
        public NoTableSelectListRule(PushdownAnalyzer analyzer) : base(analyzer) { }

        protected override SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request) {
            ItemList2<object> operations = analyzer.GetRankedItems(OperationRank.NoTableSelectListItem);
            if (operations == null || operations.Count == 0) {
                return null;
            }
            if (!(analyzer.GetStatement3() is SqlSelectStatement) || analyzer.GetStatement3() is SqlSelectUnionStatement) {
                return null;
            }
            SqlCollection<SqlColumn> originalColumns = analyzer.GetStatement3().GetColumns();
            ColumnMap columnMap = new ColumnMap();
            foreach (SqlColumn column in originalColumns) {
                SqlCollection<SqlColumn> serverColumns = new SqlCollection<SqlColumn>();
                CollectServerColumns(column, operations, serverColumns, analyzer, true);
                columnMap.AddColumns(column, serverColumns);
            }
            SqlSelectStatement innerQuery = (SqlSelectStatement)analyzer.GetStatement3().Clone();
            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            SqlCollection<SqlColumn> extraColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in originalColumns) {
                SqlCollection<SqlColumn> replacements = columnMap.GetColumns(column);
                if (replacements == null) {
                    innerColumns.Add((SqlColumn)column.Clone());
                }
                else {
                    foreach (SqlColumn replacement in replacements) {
                        if (replacement != column) {
                            extraColumns.Add(replacement);
                        }
                        innerColumns.Add(replacement);
                    }
                }
            }
            bool isEmpty = innerColumns.Size() == 0;
            innerQuery.SetColumns(innerColumns);
            SqlSelectStatement outerQuery = CreateNestedSelect(innerQuery, MakeUniqueAlias("mq1234567890"), null);
            SqlCollection<SqlColumn> outerColumns = outerQuery.GetColumns();
            if (isEmpty) {
                if (DebugLog.aax) {
                    DebugLog.d("\n[!!!] Mocking with nested query having an empty SELECT list.");
                }
                outerColumns.Clear();
                SqlTable sourceTable = FindFirstSourceTable(innerQuery.GetTables());
                if (sourceTable != null) {
                    SqlCollection<SqlColumn> keyColumns = GetKeyColumns(analyzer.GetConnection(), sourceTable);
                    if (keyColumns != null) {
                        innerColumns.AddAll(keyColumns);
                    }
                }
            }
            HashSet<object> added = new HashSet<object>();
            foreach (object operation in operations) {
                if (operation is SqlColumn && added.Add(operation)) {
                    outerColumns.Add((SqlColumn)operation);
                }
            }
            outerQuery.GetColumns().AddAll(extraColumns);
            return outerQuery;
        }

        /// <summary>The key columns of a table (else its first column that is not a pseudo column, else its first), none when it has no columns.</summary>
        private static SqlCollection<SqlColumn> GetKeyColumns(IDataConnection2 connection, SqlTable table) {
            ColumnInfo[] columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            if (columns == null || columns.Length == 0) {
                return null;
            }
            SqlCollection<SqlColumn> keys = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo column in columns) {
                if (column.GetIsKey()) {
                    keys.Add(new SqlGeneralColumn(table, column.GetColumnName()));
                }
            }
            if (keys.Size() == 0) {
                foreach (ColumnInfo column in columns) {
                    if (!string.Equals(column.GetExtraInfo("IsPseudoColumn"), "true", System.StringComparison.OrdinalIgnoreCase)) {
                        keys.Add(new SqlGeneralColumn(table, column.GetColumnName()));
                        break;
                    }
                }
            }
            if (keys.Size() == 0) {
                keys.Add(new SqlGeneralColumn(table, columns[0].GetColumnName()));
            }
            return keys;
        }

        /// <summary>The first real table key columns can be read from: none for a function-valued or pseudo table.</summary>
        private static SqlTable FindSourceTable(SqlTable table) {
            if (table == null || table.IsFunctionValueTable() || table.IsPseudoTable()) {
                return null;
            }
            if (table.IsSourceTable()) {
                return table;
            }
            if (table.HasJoin()) {
                if (!table.IsNestedQueryTable()) {
                    return table;
                }
                SqlTable joined = FindSourceTable(table.GetJoin().GetTable());
                if (joined != null) {
                    return joined;
                }
            }
            if (table.IsNestedJoinTable()) {
                return FindSourceTable(table.GetNestedJoin());
            }
            return null;
        }

        private static SqlTable FindFirstSourceTable(SqlCollection<SqlTable> tables) {
            if (tables == null) {
                return null;
            }
            foreach (SqlTable table in tables) {
                SqlTable source = FindSourceTable(table);
                if (source != null) {
                    return source;
                }
            }
            return null;
        }
    }
}
