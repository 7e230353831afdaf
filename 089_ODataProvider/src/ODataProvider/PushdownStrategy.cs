/*
 * Base class for query-rewriting rules. PushdownAnalyzer.CreateStrategy picks a subclass from the
 * analyzer's overall rank, and each subclass supplies BuildQuery. GetCachedQuery builds the
 * rewritten query once per strategy and reuses it. Static helpers resolve formula functions
 * through the analyzer's connection, wrap a select in an aliased nested select with a limit,
 * collect the columns that can stay on the server, and hand out unique aliases from a counter
 * shared by every strategy.
 */
namespace ODataProvider
{
    using EvdeFen.Sql;

    internal abstract class PushdownStrategy
    {
        /// <summary>
        /// Static, so every strategy draws from one counter. It starts at 1000 (0x3e8).
        /// </summary>
        private static int aliasCounter = 0x3e8;
        private PushdownAnalyzer analyzer;
        private SqlQueryStatement cachedQuery;

        public PushdownStrategy(PushdownAnalyzer analyzer)
        {
            this.analyzer = analyzer;
        }

        /// <summary>
        /// The first call builds the query from that call's request. Later calls return the same
        /// object and ignore their request argument.
        /// </summary>
        public SqlQueryStatement GetCachedQuery(ExecutionRequest request)
        {
            if (this.cachedQuery == null)
            {
                this.cachedQuery = this.CreateQuery(request);
            }
            return this.cachedQuery;
        }

        private SqlQueryStatement CreateQuery(ExecutionRequest request)
        {
            return this.BuildQuery(this.analyzer, request);
        }

        public virtual bool RequiresClientEvaluation()
        {
            return false;
        }

        protected abstract SqlQueryStatement BuildQuery(PushdownAnalyzer analyzer, ExecutionRequest request);
        protected static IFunction ResolveFormulaFunction(SqlFormulaColumn formula, PushdownAnalyzer analyzer)
        {
            SqlStatement statement = analyzer.GetStatement3();
            // The analyzer's connection is cast to IDataConnection, and the function resolver is
            // obtained for the analyzer's statement, not for the formula alone.
            return ((IDataConnection) analyzer.GetConnection()).GetFunctionResolver(statement).ResolveFunction(formula);
        }

        /// <summary>
        /// Produces SELECT * FROM (query) AS alias with the given limit. The wildcard column refers
        /// to a clone of the nested table, so it does not share that table object.
        /// </summary>
        internal static SqlSelectStatement CreateNestedSelect(SqlSelectStatement query, string alias, SqlExpression limit)
        {
            SqlTable nestedTable = SqlTable.CreateNestedQueryBuilder(query).SetAlias(alias).Build();
            SqlColumn column = new SqlWildcardColumn((SqlTable) nestedTable.Clone());
            SqlCollection<SqlColumn> collection = new SqlCollection<SqlColumn>();
            collection.Add(column);
            SqlSelectStatement statement = new SqlSelectStatement(query.GetDialectProcessor());
            statement.SetColumns(collection);
            statement.SetTable(nestedTable);
            statement.SetLimitExpr(limit);
            return statement;
        }

        /// <summary>
        /// Walks an expression and adds to columns those column nodes that can be evaluated on the
        /// server. Literal values and subqueries are skipped entirely.
        /// </summary>
        protected static void CollectServerColumns(SqlExpression expression, ItemList2<object> unsupported, SqlCollection<SqlColumn> columns, PushdownAnalyzer analyzer, bool checkUnsupported)
        {
            if (!((expression is SqlValueExpression) || (expression is SqlSubQueryExpression)))
            {
                bool serverSide = true;
                // A node is not server-side when any unsupported item occurs anywhere inside it,
                // and this check is made only when checkUnsupported is set.
                if (checkUnsupported && (unsupported != null))
                {
                    using (ItemEnumerator<object> enumerator = unsupported.A())
                    {
                        while (enumerator.MoveNext())
                        {
                            object current = enumerator.get_Current();
                            if (PushdownAnalyzer.FindReferenceMatch(expression, current) != MatchResult.None)
                            {
                                serverSide = false;
                                break;
                            }
                        }
                    }
                }
                // A formula is also not server-side when its resolved function reports
                // IsServerSideFunction as false.
                if ((expression is SqlFormulaColumn) && !ResolveFormulaFunction((SqlFormulaColumn) expression, analyzer).IsServerSideFunction())
                {
                    serverSide = false;
                }
                // A server-side column is added whole and not descended into. Other nodes recurse
                // into their parts.
                if (serverSide && (expression is SqlColumn))
                {
                    columns.Add((SqlColumn) expression);
                }
                else if (expression is SqlFormulaColumn)
                {
                    // Children are checked against the unsupported list only when their parent was
                    // not server-side, because !serverSide is passed as checkUnsupported. Example:
                    // a rejected formula makes each parameter be tested on its own.
                    foreach (SqlExpression parameter in ((SqlFormulaColumn) expression).GetParameters())
                    {
                        CollectServerColumns(parameter, unsupported, columns, analyzer, !serverSide);
                    }
                }
                else if (expression is SqlCondition)
                {
                    SqlCondition condition = (SqlCondition) expression;
                    CollectServerColumns(condition.GetLeft(), unsupported, columns, analyzer, !serverSide);
                    CollectServerColumns(condition.GetRight(), unsupported, columns, analyzer, !serverSide);
                }
                else if (expression is SqlCriteria)
                {
                    SqlCriteria criteria = (SqlCriteria) expression;
                    CollectServerColumns(criteria.GetLeft(), unsupported, columns, analyzer, !serverSide);
                    CollectServerColumns(criteria.GetRight(), unsupported, columns, analyzer, !serverSide);
                }
                else if (expression is SqlConditionNot)
                {
                    CollectServerColumns(((SqlConditionNot) expression).GetCondition(), unsupported, columns, analyzer, !serverSide);
                }
                else if (expression is SqlExpressionList)
                {
                    foreach (SqlExpression item in ((SqlExpressionList) expression).GetExprList())
                    {
                        CollectServerColumns(item, unsupported, columns, analyzer, !serverSide);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the analyzer's overall rank to its rule class. Any rank not listed, such as None,
        /// gets DefaultRule.
        /// </summary>
        public static PushdownStrategy CreateStrategy(PushdownAnalyzer analyzer)
        {
            switch (analyzer.GetOverallRank())
            {
                case OperationRank.NoTableSelectListItem:
                    return new NoTableSelectListRule(analyzer);

                case OperationRank.Where:
                    return new WhereRule(analyzer);

                case OperationRank.Join:
                    return new JoinRule(analyzer);

                case OperationRank.Grouping:
                    return new GroupingRule(analyzer);

                case OperationRank.Having:
                    return new HavingRule(analyzer);

                case OperationRank.OrderBy:
                    return new OrderByRule(analyzer);

                case OperationRank.Offset:
                    return new OffsetRule(analyzer);

                case OperationRank.Limit:
                    return new LimitRule(analyzer);

                case OperationRank.SubSelect:
                    return new SubSelectRule(analyzer);

                case OperationRank.Union:
                    return new UnionRule(analyzer);

                case OperationRank.SelectListItem:
                    return new SelectListItemRule(analyzer);

                case OperationRank.Full:
                    return new FullRule(analyzer);
            }
            return new DefaultRule(analyzer);
        }

        /// <summary>
        /// Appends the counter to the prefix and then advances it. Example: the first call with "T"
        /// returns "T1000" and the next returns "T1001".
        /// </summary>
        public static string MakeUniqueAlias(string prefix)
        {
            int counter = PushdownStrategy.aliasCounter;
            PushdownStrategy.aliasCounter = counter + 1;
            return (prefix + counter);
        }

        /// <summary>
        /// Maps an expression to a column collection. The lookup takes a column and returns null
        /// when that column has no entry.
        /// </summary>
        public sealed class ColumnMap
        {
            private KeyValueMap<SqlExpression, SqlCollection<SqlColumn>> columns = new KeyValueMap<SqlExpression, SqlCollection<SqlColumn>>();

            public void AddColumns(SqlExpression expression, SqlCollection<SqlColumn> expressionColumns)
            {
                this.columns.N(expression, expressionColumns);
            }

            public SqlCollection<SqlColumn> GetColumns(SqlColumn column)
            {
                if (!this.columns.ContainsKey(column))
                {
                    return null;
                }
                return this.columns.N(column);
            }
        }
    }
}
