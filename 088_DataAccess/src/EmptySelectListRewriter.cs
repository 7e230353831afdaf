/*
 * Rewrites a select whose list holds NoTableSelectListItem operations into two levels: an inner
 * nested query selecting the server-side columns those items depend on, and an outer SELECT * over
 * it that lists the operation columns. BuildColumnMap first maps each original select column to
 * the server-side columns collected for it, and BuildStatement builds the inner list from that
 * map. When the inner list ends up empty, FindFirstSourceTable and FindSourceTable locate a base
 * table whose key columns fill it, so the nested query still selects something.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class EmptySelectListRewriter : QueryRewriter
    {
        public EmptySelectListRewriter(StatementOperationAnalyzer analyzer) : base(analyzer)
        {
        }
        protected override SqlQueryStatement BuildStatement(StatementOperationAnalyzer analyzer, FormulaQuery query)
        {
            ItemList2<object> operations = analyzer.GetOperations(EvdeFen.Sql.OperationRank.NoTableSelectListItem);
            // A null operation list leaves nothing to rewrite, and returning null means no
            // statement is produced.
            if (operations == null || operations.tG() == 0)
            {
                return null;
            }
            // Union statements are not handled here and also yield null.
            if (analyzer.GetStatement2() is SqlSelectUnionStatement)
            {
                return null;
            }
            QueryRewriter.ExpressionColumnMap columnMap = BuildColumnMap(analyzer, operations);
            SqlCollection<SqlColumn> originalColumns = analyzer.GetStatement2().GetColumns();
            SqlSelectStatement innerQuery = (SqlSelectStatement)analyzer.GetStatement2().Clone();
            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            SqlCollection<SqlColumn> extraColumns = new SqlCollection<SqlColumn>();
            // Each original column either passes to the inner list as a clone (no map entry) or is
            // replaced by the server-side columns it needs. A replacement that is not the column
            // itself is also kept in extraColumns. For example, if the collector yields [a] for a
            // column f(a), a goes to both lists, while a column b that maps to [b] goes only to
            // the inner list.
            foreach (SqlColumn column in originalColumns)
            {
                SqlCollection<SqlColumn> replacements = columnMap.Lookup(column);
                if (replacements == null)
                {
                    innerColumns.Add((SqlColumn)column.Clone());
                }
                else
                {
                    foreach (SqlColumn replacement in replacements)
                    {
                        if (replacement != column)
                        {
                            extraColumns.Add(replacement);
                        }
                        innerColumns.Add(replacement);
                    }
                }
            }
            // Emptiness is measured before key columns are added below.
            bool isEmpty = innerColumns.Size() == 0;
            innerQuery = new TrackedSelectStatement(innerQuery, true, TrackedSelectStatement.SubqueryMode.Nested);
            innerQuery.SetColumns(innerColumns);
            string alias = QueryRewriter.GenerateAlias("mq1234567890");
            SqlSelectStatement outerQuery = QueryRewriter.WrapInSelectAll(innerQuery, alias, null);
            SqlCollection<SqlColumn> outerColumns = outerQuery.GetColumns();
            // An empty inner list means every column depended only on operations. The outer
            // wildcard is dropped so that only operation columns are listed, and key columns of
            // the first source table are appended to the inner list.
            if (isEmpty)
            {
                if(DataAccessBase3.K){
                    DataAccessBase3.f("\n[!!!] Mocking with nested query having an empty SELECT list.");
                }
                outerColumns.Clear();
                SqlTable sourceTable = FindFirstSourceTable(innerQuery.GetTables());
                if (sourceTable != null)
                {
                    SqlCollection<SqlColumn> keyColumns = SelectRewriter2.GetKeyColumns(analyzer.GetFunctionResolver(), sourceTable);
                    innerColumns.AddAll(keyColumns);

                    if (DataAccessBase3.K && keyColumns != null && keyColumns.Size()>0)
                    {
                        SqlBuilder builder = SqlBuilder.CreateBuilder();
                        TextBuffer message = new TextBuffer("[!!!] Empty SELECT list is expanded implicitly with:\"\n");
                        foreach (SqlColumn keyColumn in keyColumns)
                        {
                            message.Append("\t\tSqlColumn: ").Append(builder.BuildExpr(keyColumn));
                            message.Append("\n");
                        }
                        DataAccessBase3.f(message.ToString());
                    }
                }
            }
            // Only SqlColumn operations are listed, each once, in the order the operations
            // enumerate. The set uses the objects' own equality.
            HashSet<object> added = new HashSet<object>();
            using (ItemEnumerator<object> enumerator = operations.i())
            {
                while (enumerator.MoveNext())
                {
                    object operation = enumerator.Current;
                    if ((operation is SqlColumn) && !added.Contains(operation))
                    {
                        outerColumns.Add((SqlColumn)operation);
                        added.Add(operation);
                    }
                }
            }
            // The outer query is wrapped again, and the extra replacement columns follow the
            // operation columns.
            TrackedSelectStatement result = new TrackedSelectStatement(outerQuery, false, TrackedSelectStatement.SubqueryMode.Default);
            result.GetColumns().AddAll(extraColumns);
            return result;
        }
        /// <summary>
        /// Searches a table and its join and nested-join branches for a base table; function-valued
        /// and pseudo tables never qualify. A joined table that is not a nested-query table is
        /// returned itself. For a nested-query table the search continues in the joined table, then
        /// in the nested join, and returns null when nothing is found.
        /// </summary>
        private static SqlTable FindSourceTable(SqlTable table)
        {
            if (table == null || table.IsFunctionValueTable() || table.IsPseudoTable())
            {
                return null;
            }
            if (table.IsSourceTable())
            {
                return table;
            }
            if (table.HasJoin())
            {
                if (!table.IsNestedQueryTable())
                {
                    return table;
                }
                SqlTable joined = FindSourceTable(table.GetJoin().GetTable());
                if (joined != null)
                {
                    return joined;
                }
            }
            if (table.IsNestedJoinTable())
            {
                SqlTable nested = FindSourceTable(table.GetNestedJoin());
                if (nested != null)
                {
                    return nested;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first source table found, scanning the tables in order; null for a null list
        /// or when no table matches.
        /// </summary>
        private static SqlTable FindFirstSourceTable(SqlCollection<SqlTable> tables)
        {
            if (tables == null)
            {
                return null;
            }
            foreach (SqlTable table in tables)
            {
                SqlTable source = FindSourceTable(table);
                if (source != null)
                {
                    return source;
                }
            }
            return null;
        }
        /// <summary>
        /// Records, for every column of the analyzed statement, the server-side columns collected
        /// from it with operation checks switched on.
        /// </summary>
        private QueryRewriter.ExpressionColumnMap BuildColumnMap(StatementOperationAnalyzer analyzer, ItemList2<object> operations)
        {
            SqlCollection<SqlColumn> columns = analyzer.GetStatement2().GetColumns();
            QueryRewriter.ExpressionColumnMap map = new QueryRewriter.ExpressionColumnMap();
            foreach (SqlColumn column in columns)
            {
                SqlCollection<SqlColumn> serverColumns = new SqlCollection<SqlColumn>();
                QueryRewriter.CollectServerSideColumns(column, operations, serverColumns, analyzer, true);
                map.Record(column, serverColumns);
            }
            return map;
        }
    }
}
