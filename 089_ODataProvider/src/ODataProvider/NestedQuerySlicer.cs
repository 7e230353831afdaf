/*
 * Splits a wide SELECT into column slices and joins them back together. BuildStatement accepts
 * only a CountedCompositeQuery holding exactly one SqlSelectStatement. It cuts that statement's
 * column list into groups of the size the composite reports, gives each group its own copy of the
 * select aliased per slice, and chains the slices with INNER JOINs on the key columns of the
 * source tables. CollectKeyColumns gathers those keys through the analyzer's connection, and
 * MapKeyColumns makes sure every slice projects them. Whenever a statement cannot be handled, or
 * one slice would suffice, the result is null.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
    internal sealed class NestedQuerySlicer : TableAggregateResolver
    {
        private PushdownAnalyzer analyzer;
        private bool resultFlag;

        public NestedQuerySlicer(ExecutionRequest request, IFunctionResolver resolver, PushdownAnalyzer analyzer) : base(request, resolver)
        {
            this.analyzer = analyzer;
        }

        /// <summary>
        /// The alias is MakeUniqueAlias("VST_") followed by the index of the slice's first column,
        /// for example 0, 2 and 4 for slices of two.
        /// </summary>
        private string MakeSliceAlias(int index)
        {
            return string.Concat((object)PushdownStrategy.MakeUniqueAlias("VST_"), (object)index);
        }

        private void CollectKeyColumns(SqlTable table, SqlCollection<SqlColumn> keys, PushdownAnalyzer analyzer)
        {
            // Source tables and tables that own a join must expose at least one key column;
            // without one the slices cannot be joined, so the method throws.
            if (table.IsSourceTable() || table.HasJoin())
            {
                ColumnInfo[] columns = analyzer.GetConnection().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                bool found = false;
                foreach (ColumnInfo column in columns)
                {
                    if (column.GetIsKey())
                    {
                        keys.Add(new SqlGeneralColumn(table, column.GetColumnName()));
                        found = true;
                    }
                }
                if (!found)
                {
                    throw new Exception("Primary key not found in '" + table.GetName() + "' in order to calculate a self-join query.");
                }
            }
            // Recurses into the joined table and then the nested-join table, so keys come out in a
            // fixed depth-first order. Join conditions pair keys by position, so that order must
            // match in every slice.
            if (table.HasJoin())
            {
                CollectKeyColumns(table.GetJoin().GetTable(), keys, analyzer);
            }
            if (table.IsNestedJoinTable())
            {
                CollectKeyColumns(table.GetNestedJoin(), keys, analyzer);
            }
        }

        private SqlCollection<SqlColumn> CollectAllKeyColumns(SqlCollection<SqlTable> tables, SqlCollection<SqlColumn> keys, PushdownAnalyzer analyzer)
        {
            foreach (SqlTable table in tables)
            {
                CollectKeyColumns(table, keys, analyzer);
            }
            return keys;
        }

        private SqlCollection<SqlColumn> MapKeyColumns(SqlCollection<SqlColumn> keyColumns, string alias, SqlCollection<SqlColumn> sliceColumns, SqlCollection<SqlColumn> outerColumns)
        {
            // Makes keys from the same source table share one slice-side table built from the
            // slice alias.
            KeyValueMap<SqlTable, SqlTable> tableMap = new KeyValueMap<SqlTable, SqlTable>();
            SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
            foreach (SqlColumn key in keyColumns)
            {
                SqlTable sourceTable = key.GetTable();
                SqlTable sliceTable = tableMap.N(sourceTable);
                if (sliceTable == null)
                {
                    sliceTable = SqlTable.CreateBuilder(alias).Build();
                    tableMap.N(sourceTable, sliceTable);
                }
                SqlColumn match = null;
                // A slice column matches a key when it is a general column with the same name and
                // either both tables carry matching aliases or neither has a table.
                foreach (SqlColumn column in sliceColumns)
                {
                    if (column is SqlGeneralColumn && NameComparer.K(column.GetColumnName(), key.GetColumnName()))
                    {
                        SqlTable columnTable = column.GetTable();
                        SqlTable keyTable = key.GetTable();
                        if (columnTable != null && keyTable != null && NameComparer.K(columnTable.GetAlias(), keyTable.GetAlias()))
                        {
                            match = column;
                            break;
                        }
                        if (columnTable == null && keyTable == null)
                        {
                            match = column;
                            break;
                        }
                    }
                }
                // A key that the slice does not already select is added under a fresh VSPK alias,
                // both to the slice and to the outer result columns.
                if (match == null)
                {
                    match = new SqlGeneralColumn(sourceTable, key.GetColumnName(), PushdownStrategy.MakeUniqueAlias("VSPK"));
                    sliceColumns.Add(match);
                    outerColumns.Add(match);
                }
                // The returned column names the slice by its alias and the matched column by its
                // alias, which is how it is visible outside the nested query.
                SqlGeneralColumn mapped = new SqlGeneralColumn(sliceTable, match.GetAlias());
                result.Add(mapped);
            }
            return result;
        }

        protected override SqlQueryStatement BuildStatement(ExecutionRequest request)
        {
            SqlStatement statement = request.GetQuery().GetQuery().GetStatement();
            if (!(statement is CountedCompositeQuery))
            {
                return null;
            }
            // Only a composite holding a single select can be sliced; anything else returns null.
            ItemList2<SqlQueryStatement> queries = ((CompositeQueryStatement)(CountedCompositeQuery)statement).GetQueries();
            if (queries == null || queries.Ux() != 1 || !(queries.VI(0) is SqlSelectStatement))
            {
                return null;
            }
            SqlSelectStatement select = (SqlSelectStatement)queries.VI(0);
            SqlCollection<SqlColumn> columns = select.GetColumns();
            // This int is the maximum number of columns per slice. A value of zero or less never
            // equals a slice's size, so all columns stay in one slice and null is returned.
            int sliceSize = ((CountedCompositeQuery)statement).GetQueries();
            // When Va returns criteria for the select's table, every slice is wrapped by
            // CreateNestedSelect under NESTED_QUERY.
            SqlExpression nestedCriteria = request.Va(select.GetTable());
            KeyValueMap<string, string> aliases = new KeyValueMap<string, string>();
            ItemList2<SqlCollection<SqlColumn>> slices = new ItemList2<SqlCollection<SqlColumn>>();
            ItemList2<string> sliceAliases = new ItemList2<string>();
            SqlCollection<SqlColumn> currentSlice = new SqlCollection<SqlColumn>();
            slices.Add(currentSlice);
            string currentAlias = MakeSliceAlias(0);
            sliceAliases.Add(currentAlias);
            for (int i = 0; i < columns.Size(); i++)
            {
                SqlColumn column = columns.Get(i);
                string key = currentAlias;
                string tableAlias = null;
                var table = column.GetTable();
                // Columns without a table are attributed to the select's main table.
                if (table == null)
                {
                    table = select.GetTable();
                }
                tableAlias = table.GetAlias();
                key += tableAlias;
                aliases.N(key, tableAlias);
                currentSlice.Add(column);
                // This check runs before the size test, so a final column that fills a slice does
                // not open an empty trailing slice. With a size of 2, five columns give slices of
                // 2, 2 and 1, four give 2 and 2, and two give a single slice and return null.
                if (i + 1 == columns.Size())
                {
                    if (slices.Ux() != 1)
                    {
                        break;
                    }
                    if (DebugLog.aax)
                    {
                        DebugLog.d("Slicing is not required");
                    }
                    return null;
                }
                if (currentSlice.Size() == sliceSize)
                {
                    currentSlice = new SqlCollection<SqlColumn>();
                    slices.Add(currentSlice);
                    currentAlias = MakeSliceAlias(i + 1);
                    sliceAliases.Add(currentAlias);
                }
            }
            SqlCollection<SqlColumn> keyColumns = CollectAllKeyColumns(select.GetTables(), new SqlCollection<SqlColumn>(), analyzer);
            SqlTable joined = null;
            SqlCollection<SqlColumn> previousKeys = null;
            SqlSelectStatement outer = new SqlSelectStatement(select.GetDialectProcessor());
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            outerColumns.Add(new SqlWildcardColumn());
            outer.SetColumns(outerColumns);
            ColumnSelectStatement result = new ColumnSelectStatement(outer, false, ColumnSelectStatement.SelectModifier.Default);
            // Slices are processed from last to first: the last one becomes the innermost nested
            // table, and each earlier slice is joined onto the accumulated result.
            for (int index = slices.Ux() - 1; index >= 0; index--)
            {
                SqlCollection<SqlColumn> sliceColumns = slices.VI(index);
                string sliceAlias = sliceAliases.VI(index);
                // Each slice starts from the original select's Clone and is then given only its
                // own column subset.
                SqlSelectStatement sliceQuery = (SqlSelectStatement)select.Clone();
                sliceQuery = new ColumnSelectStatement(sliceQuery, false, ColumnSelectStatement.SelectModifier.Default);
                sliceQuery.SetColumns(sliceColumns);
                if (nestedCriteria != null)
                {
                    sliceQuery = PushdownStrategy.CreateNestedSelect(sliceQuery, "NESTED_QUERY", nestedCriteria);
                }
                if (index == slices.Ux() - 1)
                {
                    previousKeys = MapKeyColumns(keyColumns, sliceAlias, sliceColumns, result.GetColumns());
                    joined = SqlTable.CreateNestedQueryBuilder(sliceQuery).SetAlias(sliceAlias).Build();
                }
                else
                {
                    SqlCollection<SqlColumn> currentKeys = MapKeyColumns(keyColumns, sliceAlias, sliceColumns, result.GetColumns());
                    SqlConditionNode condition = null;
                    // Pairs this slice's k-th key with the k-th key of the slice joined just
                    // before. With keys a and b the condition nests as (b = b') AND (a = a'); with
                    // one key it is that single comparison.
                    for (int k = 0; k < previousKeys.Size(); k++)
                    {
                        SqlColumn previousKey = previousKeys.Get(k);
                        SqlCriteria criteria = new SqlCriteria(currentKeys.Get(k), ComparisonType.EQUAL, previousKey);
                        if (k == 0)
                        {
                            condition = criteria;
                            if (previousKeys.Size() != 1)
                            {
                                continue;
                            }
                            break;
                        }
                        condition = new SqlCondition(criteria, SqlLogicalOperator.And, condition);
                    }
                    SqlJoin join = new SqlJoin(JoinType.INNER, joined, condition);
                    joined = SqlTable.CreateBuilder((string)null, (string)null, "NESTED_QUERY").SetAlias(sliceAlias).SetJoin(join).SetNestedJoin(null).SetQuery(sliceQuery).SetTableValueFunction(null).SetCrossApply(null).SetPivot(null).Build();
                    // This slice's keys become the comparison side for the next, earlier slice.
                    previousKeys = currentKeys;
                }
            }
            result.SetTable(joined);
            return result;
        }

        protected override QueryResult CreateResult(ExecutionScope scope, ExecutionRequest request, bool flag)
        {
            // The base receives the resultFlag field in place of the caller's flag. That field is
            // not assigned in this class, so the caller's flag has no effect here.
            return base.CreateResult(scope, request, resultFlag);
        }
    }
}
