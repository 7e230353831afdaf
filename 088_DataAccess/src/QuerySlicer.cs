/*
 * Rewrites a query whose select list is longer than the statement's limit into several narrower
 * selects joined back together on primary key columns. BuildStatement first splits the columns
 * into slices of at most limit columns. It returns null when the statement is not a
 * LimitedQueryStatement over one select, or when a single slice is enough. It then gathers the
 * tables' key columns, builds one cloned select per slice, and chains the slices from last to
 * first through inner joins on equal keys under an outer SELECT *. BuildJoinColumns adds any key
 * column that a slice lacks under a generated alias.
 */
using System;

namespace DataAccess
{
internal sealed class QuerySlicer : TableFunctionResolver {
        /// <summary>
        /// Supplies the function resolver whose column metadata marks the key columns.
        /// </summary>
        private StatementOperationAnalyzer analyzer;
        private bool executionFlag;
        public QuerySlicer(FormulaQuery query, EvdeFen.Sql.IFunctionResolver resolver, StatementOperationAnalyzer analyzer) : base(query, resolver) {
            this.analyzer = analyzer;
        }
        /// <summary>
        /// The index is the position of the slice's first column in the original list, so slices of
        /// two columns get the suffixes 0, 2 and 4.
        /// </summary>
        private string GetSliceAlias(int index) {
            return QueryRewriter.GenerateAlias("VST_") + index;
        }
        /// <summary>
        /// Adds every key column of a source or joined table, then recurses into its join partner
        /// and nested join, so key columns come out in table order. A source or joined table
        /// without a key column throws, because the slices could not be joined back on it.
        /// </summary>
        private void CollectKeyColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, StatementOperationAnalyzer tableAnalyzer) {
            if (table.IsSourceTable() || table.HasJoin()) {
                EvdeFen.Sql.ColumnInfo[] columnInfos = tableAnalyzer.GetFunctionResolver().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                bool found = false;
                foreach (EvdeFen.Sql.ColumnInfo info in columnInfos) {
                    if (info.GetIsKey()) {
                        keyColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(table, info.GetColumnName()));
                        found = true;
                    }
                }
                if (!found) {
                    throw new System.Exception("Primary key not found in '" + table.GetName() + "' in order to calculate a self-join query.");
                }
            }
            if (table.HasJoin()) {
                CollectKeyColumns(table.GetJoin().GetTable(), keyColumns, tableAnalyzer);
            }
            if (table.IsNestedJoinTable()) {
                CollectKeyColumns(table.GetNestedJoin(), keyColumns, tableAnalyzer);
            }
        }
        /// <summary>
        /// Returns the same collection it was given, now filled, with one entry per key column
        /// found across all listed tables.
        /// </summary>
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectAllKeyColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, StatementOperationAnalyzer tableAnalyzer) {
            foreach (EvdeFen.Sql.SqlTable table in tables) {
                CollectKeyColumns(table, keyColumns, tableAnalyzer);
            }
            return keyColumns;
        }
        /// <summary>
        /// Returns one join column per key column, in keyColumns order, each naming the slice alias
        /// and the output alias of the matching slice column. Every call receives the same
        /// keyColumns, which is why the lists built for two slices can be paired by position.
        /// </summary>
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> BuildJoinColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, string sliceAlias, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sliceColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns) {
            // Holds one SqlTable per source table within this slice. All of them carry the same
            // slice alias.
            KeyValueMap<EvdeFen.Sql.SqlTable, EvdeFen.Sql.SqlTable> tableMap = new KeyValueMap<EvdeFen.Sql.SqlTable, EvdeFen.Sql.SqlTable>();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> result = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            foreach (EvdeFen.Sql.SqlColumn keyColumn in keyColumns) {
                EvdeFen.Sql.SqlTable sourceTable = keyColumn.GetTable();
                EvdeFen.Sql.SqlTable sliceTable = tableMap.J(sourceTable);
                if (sliceTable == null) {
                    sliceTable = new EvdeFen.Sql.SqlTable(sliceAlias);
                    tableMap.x(sourceTable, sliceTable);
                }
                EvdeFen.Sql.SqlColumn match = null;
                EvdeFen.Sql.SqlGeneralColumn joinColumn;
                // Only SqlGeneralColumn entries are considered. A slice column matches a key when
                // the names are equal and either both tables are unset or their aliases are equal.
                foreach (EvdeFen.Sql.SqlColumn candidate in sliceColumns) {
                    if (candidate is EvdeFen.Sql.SqlGeneralColumn && SqlNames.NamesEqual(candidate.GetColumnName(), keyColumn.GetColumnName())) {
                        EvdeFen.Sql.SqlTable candidateTable = candidate.GetTable();
                        EvdeFen.Sql.SqlTable keyTable = keyColumn.GetTable();
                        if (candidateTable != null && keyTable != null && SqlNames.NamesEqual(candidateTable.GetAlias(), keyTable.GetAlias())) {
                            match = candidate;
                            break;
                        }
                        if (candidateTable == null && keyTable == null) {
                            match = candidate;
                            break;
                        }
                    }
                }
                // A key that the slice does not select is appended to it under a generated alias,
                // and also to the outer select's column list, so every slice exposes a column to
                // join on.
                if (match == null) {
                    match = new EvdeFen.Sql.SqlGeneralColumn(sourceTable, keyColumn.GetColumnName(), QueryRewriter.GenerateAlias("VSPK"));
                    sliceColumns.Add(match);
                    outerColumns.Add(match);
                }
                joinColumn = new EvdeFen.Sql.SqlGeneralColumn(sliceTable, match.GetAlias());
                result.Add(joinColumn);
            }
            return result;
        }
        protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(FormulaQuery query) {
            EvdeFen.Sql.SqlStatement statement = query.GetQuery().GetQuery().GetStatement();
            // Slicing applies only when the statement is a LimitedQueryStatement whose subquery
            // list passes the tG() == 1 and yG(0) is SqlSelectStatement test; anything else gets
            // null.
            if (!(statement is LimitedQueryStatement)) {
                return null;
            }
            ItemList2<EvdeFen.Sql.SqlQueryStatement> subQueries = ((LimitedQueryStatement)statement).GetSubQueries();
            if (subQueries == null || subQueries.tG() != 1 || !(subQueries.yG(0) is EvdeFen.Sql.SqlSelectStatement)) {
                return null;
            }
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)subQueries.yG(0);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
            // limit is the slice width. With limit 2 and five columns, the slices are [c0, c1],
            // [c2, c3] and [c4].
            int limit = ((LimitedQueryStatement)statement).GetLimit();
            EvdeFen.Sql.SqlExpression expression = query.GetExpression(select.GetTable());
            KeyValueMap<string, string> aliasMap = new KeyValueMap<string, string>();
            ItemList2<EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> slices = new ItemList2<EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
            ItemList2<string> sliceAliases = new ItemList2<string>();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> currentSlice = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            slices.Add(currentSlice);
            string sliceAlias = this.GetSliceAlias(0);
            sliceAliases.Add(sliceAlias);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns;
            EvdeFen.Sql.SqlTable table;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> previousKeys, wildcardColumns;
            TrackedSelectStatement result;
            for (int index = 0; index < columns.Size(); index++) {
                EvdeFen.Sql.SqlColumn column = columns.Get(index);
                string key = sliceAlias;
                string alias = null;
                EvdeFen.Sql.SqlTable columnTable = column.GetTable();
                if (columnTable == null) {
                    columnTable = select.GetTable();
                }
                alias = columnTable.GetAlias();
                key += alias;
                aliasMap.x(key, alias);
                currentSlice.Add(column);
                // The end-of-list test runs before the split test. So a last column that fills a
                // slice does not open an empty one, and a list no longer than limit keeps one
                // slice and returns null.
                if (index + 1 == columns.Size()) {
                    if (slices.tG() != 1) {
                        break;
                    }
                    if (DataAccessBase3.K) {
                        DataAccessBase3.f("Slicing is not required");
                    }
                    return null;
                }
                if (currentSlice.Size() == limit) {
                    currentSlice = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    slices.Add(currentSlice);
                    sliceAlias = this.GetSliceAlias(index + 1);
                    sliceAliases.Add(sliceAlias);
                }
            }
            // Key columns are collected once and shared by all slices.
            keyColumns = this.CollectAllKeyColumns(select.GetTables(), new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(), analyzer);
            table = null;
            previousKeys = null;
            // The outer statement selects * over the joined slices. BuildJoinColumns also appends
            // generated key columns to its list.
            EvdeFen.Sql.SqlSelectStatement outer = new EvdeFen.Sql.SqlSelectStatement(select.GetDialectProcessor());
            wildcardColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            wildcardColumns.Add(new EvdeFen.Sql.SqlWildcardColumn());
            outer.SetColumns(wildcardColumns);
            result = new TrackedSelectStatement(outer, false, TrackedSelectStatement.SubqueryMode.None);
            // Slices are processed from last to first. The last slice becomes the innermost table,
            // each earlier slice is inner-joined onto the table built so far, and the first slice
            // ends up outermost.
            for (int sliceIndex = slices.tG() - 1; sliceIndex >= 0; sliceIndex--) {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sliceColumns = slices.yG(sliceIndex);
                string sliceName = sliceAliases.yG(sliceIndex);
                // Each slice starts from select.Clone(); only its column list is replaced by the
                // slice's columns.
                EvdeFen.Sql.SqlSelectStatement sliceSelect = (EvdeFen.Sql.SqlSelectStatement)select.Clone();
                sliceSelect = new TrackedSelectStatement(sliceSelect, false, TrackedSelectStatement.SubqueryMode.None);
                sliceSelect.SetColumns(sliceColumns);
                // When the query carries an expression for the select's table, each slice is
                // wrapped with it under the NESTED_QUERY name.
                if (expression != null) {
                    sliceSelect = QueryRewriter.WrapInSelectAll(sliceSelect, "NESTED_QUERY", expression);
                }
                if (sliceIndex == slices.tG() - 1) {
                    previousKeys = BuildJoinColumns(keyColumns, sliceName, sliceColumns, result.GetColumns());
                    table = new EvdeFen.Sql.SqlTable(sliceSelect, sliceName);
                } else {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keys = BuildJoinColumns(keyColumns, sliceName, sliceColumns, result.GetColumns());
                    // Builds keys[i] = previousKeys[i] for every position, nesting from right to
                    // left: with three keys the result is k2 AND (k1 AND k0). A single key stays a
                    // bare criterion.
                    EvdeFen.Sql.SqlConditionNode condition = null;
                    EvdeFen.Sql.SqlJoin join;
                    for (int keyIndex = 0; keyIndex < previousKeys.Size(); keyIndex++) {
                        EvdeFen.Sql.SqlColumn previousKey = previousKeys.Get(keyIndex);
                        EvdeFen.Sql.SqlCriteria criteria = new EvdeFen.Sql.SqlCriteria(keys.Get(keyIndex), EvdeFen.Sql.ComparisonType.EQUAL, previousKey);
                        if (keyIndex == 0) {
                            condition = criteria;
                            if (previousKeys.Size() != 1) {
                                continue;
                            }
                            break;
                        }
                        condition = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, condition);
                    }
                    join = new EvdeFen.Sql.SqlJoin(EvdeFen.Sql.JoinType.INNER, table, condition);
                    // The new table wraps this slice's select under its alias and carries the
                    // inner join to everything built so far.
                    table = new EvdeFen.Sql.SqlTable(null, null, "NESTED_QUERY", sliceName, join, null, sliceSelect, null, null, null);
                    // This slice's join columns become the partners for the next, earlier slice.
                    previousKeys = keys;
                }
            }
            result.SetTable(table);
            return result;
        }
        /// <summary>
        /// Passes the executionFlag field in place of the flag argument. No code in this class
        /// assigns that field, so the base receives false.
        /// </summary>
        protected override QueryExecutor2 CreateCall(QueryContext context, FormulaQuery query, bool flag) {
            return base.CreateCall(context, query, executionFlag);
        }
    }
}
