/*
 * Base of the query rewriters. CreateRewriter picks a subclass from the analyzer's operation rank,
 * and GetStatement asks it for its rewritten statement through BuildStatement. Shared static
 * helpers resolve formula functions through the analyzer's connection and wrap a query as SELECT *
 * over an aliased derived table. Others collect the server-side columns an expression depends on
 * and generate aliases from one counter shared by all rewriters.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal abstract class QueryRewriter
    {
        private StatementOperationAnalyzer analyzer;
        private SqlQueryStatement statement;
        protected abstract EvdeFen.Sql.SqlQueryStatement BuildStatement(StatementOperationAnalyzer analyzer, FormulaQuery query);
        public QueryRewriter(StatementOperationAnalyzer analyzer)
        {
            this.analyzer = analyzer;
        }
        /// <summary>
        /// Builds the statement on first use and caches it; a null result is not cached, so
        /// BuildStatement runs again on the next call.
        /// </summary>
        public SqlQueryStatement GetStatement(FormulaQuery query)
        {
            if (this.statement == null)
            {
                this.statement = CreateStatement(query);
            }
            return this.statement;
        }
        private SqlQueryStatement CreateStatement(FormulaQuery query)
        {
            return BuildStatement(this.analyzer, query);
        }
        /// <summary>
        /// Defaults to false; JoinRewriter2 and its subclasses override it to return true.
        /// </summary>
        public virtual bool NeedsNestedQuery()
        {
            return false;
        }
        /// <summary>
        /// Resolves the formula through the resolver that the analyzer's resolver object, cast to
        /// IDataConnection, supplies for the analyzed statement.
        /// </summary>
        protected static IFunction ResolveFormulaFunction(SqlFormulaColumn column, StatementOperationAnalyzer analyzer)
        {
            SqlStatement statement = analyzer.GetStatement2();
            return ((IDataConnection)analyzer.GetFunctionResolver()).GetFunctionResolver(statement).ResolveFunction(column);
        }
        /// <summary>
        /// Associates an expression with the columns collected for it; Lookup returns null for a
        /// column that was never recorded.
        /// </summary>
        public sealed class ExpressionColumnMap
        {
            public void Record(SqlExpression expression, SqlCollection<SqlColumn> columns)
            {
                this.map.x(expression, columns);
            }
            public SqlCollection<SqlColumn> Lookup(SqlColumn column)
            {
                if (!this.map.ContainsKey(column))
                {
                    return null;
                }
                return this.map.J(column);
            }
            private KeyValueMap<SqlExpression, SqlCollection<SqlColumn>> map = new KeyValueMap<SqlExpression, SqlCollection<SqlColumn>>();
        }
        /// <summary>
        /// Builds SELECT alias.* FROM (query) alias with an optional limit, using the query's
        /// dialect processor. The wildcard points at a clone of the derived table rather than at
        /// the table set on the select.
        /// </summary>
        internal static SqlSelectStatement WrapInSelectAll(SqlSelectStatement query, string alias, SqlExpression limit)
        {
            SqlTable table = new SqlTable(query, alias);
            SqlColumn wildcard = new SqlWildcardColumn((SqlTable)table.Clone());
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(wildcard);
            SqlSelectStatement result = new SqlSelectStatement(query.GetDialectProcessor());
            result.SetColumns(columns);
            result.SetTable(table);
            result.SetLimitExpr(limit);
            return result;
        }
        /// <summary>
        /// Adds to columns the parts of an expression that can be computed on the server. A node is
        /// not pushable when checkOperations is set and it references any operation, or when it is
        /// a formula with a client-side function; a pushable column is added whole. Otherwise the
        /// children are visited, checking operations only if this node was not pushable. For a
        /// client-side f(a, b) where neither a nor b references an operation, the result is [a, b].
        /// Literals and subqueries add nothing.
        /// </summary>
        protected static void CollectServerSideColumns(SqlExpression expression, ItemList2<object> operations, SqlCollection<SqlColumn> columns, StatementOperationAnalyzer analyzer, bool checkOperations)
        {
            if (expression is SqlValueExpression || expression is SqlSubQueryExpression)
            {
                return;
            }
            bool pushable = true;
            if (checkOperations && operations != null)
            {
                using (ItemEnumerator<object> enumerator = operations.i())
                {
                    while (enumerator.MoveNext())
                    {
                        object operation = enumerator.Current;
                        if (StatementOperationAnalyzer.ContainsReference(expression, operation) != StatementOperationAnalyzer.MatchState.None)
                        {
                            pushable = false;
                            break;
                        }
                    }
                }
            }
            if (expression is SqlFormulaColumn && !ResolveFormulaFunction((SqlFormulaColumn)expression, analyzer).IsServerSideFunction())
            {
                pushable = false;
            }
            if (pushable && expression is SqlColumn)
            {
                columns.Add((SqlColumn)expression);
                return;
            }
            if (expression is SqlFormulaColumn)
            {
                foreach (SqlExpression parameter in ((SqlFormulaColumn)expression).GetParameters())
                {
                    // Passing !pushable means descendants of a pushable non-column node, such as a
                    // condition, are not checked against the operations again.
                    CollectServerSideColumns(parameter, operations, columns, analyzer, !pushable);
                }
            }
            else
            {
                if (expression is SqlCondition)
                {
                    SqlCondition condition = (SqlCondition)expression;
                    CollectServerSideColumns(condition.GetLeft(), operations, columns, analyzer, !pushable);
                    CollectServerSideColumns(condition.GetRight(), operations, columns, analyzer, !pushable);
                    return;
                }
                if (expression is SqlCriteria)
                {
                    SqlCriteria criteria = (SqlCriteria)expression;
                    CollectServerSideColumns(criteria.GetLeft(), operations, columns, analyzer, !pushable);
                    CollectServerSideColumns(criteria.GetRight(), operations, columns, analyzer, !pushable);
                    return;
                }
                if (expression is SqlConditionNot)
                {
                    CollectServerSideColumns(((SqlConditionNot)expression).GetCondition(), operations, columns, analyzer, !pushable);
                    return;
                }
                if (expression is SqlExpressionList)
                {
                    foreach (SqlExpression item in ((SqlExpressionList)expression).GetExprList())
                    {
                        CollectServerSideColumns(item, operations, columns, analyzer, !pushable);
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the rewriter for the analyzer's rank; any rank not listed falls back to
        /// PassThroughRewriter, whose BuildStatement returns null.
        /// </summary>
        public static QueryRewriter CreateRewriter(StatementOperationAnalyzer analyzer)
        {
            switch (analyzer.GetRank())
            {
                case EvdeFen.Sql.OperationRank.NoTableSelectListItem:
                {
                    return new EmptySelectListRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Where:
                {
                    return new WhereRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Join:
                {
                    return new JoinRewriter2(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Grouping:
                {
                    return new GroupByRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Having:
                {
                    return new HavingRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.OrderBy:
                {
                    return new OrderByRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Offset:
                {
                    return new LimitAdjuster(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Limit:
                {
                    return new OffsetLimitRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.SubSelect:
                {
                    return new PassRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Union:
                {
                    return new SelectRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.SelectListItem:
                {
                    return new JoinRewriter(analyzer);
                }
                case EvdeFen.Sql.OperationRank.Full:
                {
                    return new UnionRewriter(analyzer);
                }
            }
            return new PassThroughRewriter(analyzer);
        }
        /// <summary>
        /// Shared by every rewriter and never reset, so each alias is unique: the first call with
        /// prefix X returns X1000, the next X1001.
        /// </summary>
        private static int aliasCounter = 1000;
        public static string GenerateAlias(string prefix)
        {
            return prefix + aliasCounter++;
        }
    }
}
