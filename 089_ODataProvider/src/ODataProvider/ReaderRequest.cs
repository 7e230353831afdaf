// ReaderRequest, the query context of one run of the join engine (PagedResultSet2.Open makes it; IQueryContext's only
// implementer), whose readable twin is 088's QueryExecutionState (AggregateViewRule.cs; 087's QueryContext),
// under IQueryContext's names: GetSelectList the request (088's GetRootNode), GetFromClause its connection, GetWhere the
// analysis (GetScope), GetScope and GetTable the request's condition visitor and table (GetAliasMap, GetCurrentTable: a
// WrappedDataStatement's), GetJoin and GetOrderBy the analysis' column cache and options (GetResultSink, GetJoinState),
// GetSubQuery the connection's writing or reading converter (GetEvaluator over GetLogSink/GetTraceSink, which are
// GetPrimaryAccess/GetSecondaryAccess), GetValueConverter the same as value converters, HasAggregates UseMIRORELTime
// (088's IsCorrelated: the third argument of the row values), IsCorrelated case-insensitive matching (HasWhere: not
// QueryEngineCaseSensitive), IsDistinct/SetDistinct (HasGroupBy/SetDistinct), GetGroupBy and GetHaving the column and term
// orders (GroupingClause, TermOrder), AddSubQuery/HasLimit/HasOffset the sub-queries of the run (AddSubQuery, IsAggregate:
// one more batch of their values, IsOrdered: one keeps its result open), GetDepth the row limit (088's GetDepth) and
// FindParameter a parameter by name (GetParameter); P writes a line to the log (087's QueryContext.LogMessage).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ReaderRequest : IQueryContext {
        private readonly ExecutionRequest request;
        private readonly QueryParameterCollection parameters;
        private readonly PushdownAnalyzer analyzer;
        private readonly int rowLimit;
        private readonly ConditionVisitor scope;
        private readonly SqlTable table;
        private readonly IDataConnection2 connection;
        private readonly bool useMirorelTime;
        private readonly bool caseSensitive;
        private readonly GroupingClause columnOrder;
        private readonly TermOrder termOrder;
        private readonly IValueConverter writingConverter;
        private readonly IValueConverter readingConverter;
        private ConverterEngine writingEngine;
        private ConverterEngine readingEngine;
        private bool distinct;
        private SubQueryTracker subQueries;

        public static void WriteLog(int level, string message, ILogger logger) {
            logger.Log(level, "EM", message, "SQL ", "Messag");
        }

        public static void P(string message, ILogger logger) {
            WriteLog(6, message, logger);
        }

        public ReaderRequest(ExecutionRequest request, int rowLimit, PushdownAnalyzer analyzer) {
            this.request = request;
            this.analyzer = analyzer;
            this.parameters = request.GetQueryParameters();
            this.rowLimit = rowLimit;
            WrappedDataStatement wrapped = request as WrappedDataStatement;
            if (wrapped != null) {
                this.scope = wrapped.GetScope();
                this.table = wrapped.GetTable();
            }
            this.columnOrder = new GroupingClause(this);
            this.termOrder = new TermOrder(this);
            this.connection = (IDataConnection2)request.GetConnection();
            this.useMirorelTime = connection.GetBoolOption(DbOptions.UseMIRORELTime, false);
            this.caseSensitive = connection.GetBoolProperty("QueryEngineCaseSensitive", false);
            this.writingConverter = new ValueConverter2(connection.GetPrimaryAccess());
            this.readingConverter = new ValueConverter2(connection.GetSecondaryAccess());
        }

        public ExecutionRequest GetSelectList() { return request; }

        public IDataConnection2 GetFromClause() { return connection; }

        public QueryParameterCollection GetParameters() { return parameters; }

        /// <summary>The row limit; with flag 8 only a plain one-table SELECT keeps it (0 with criteria, a join, DISTINCT,
        /// grouping, ordering or an aggregate); 0 and a limit with flag 2 are kept as they are.</summary>
        public int GetDepth() {
            if (rowLimit == 0 || RowHelper.OOr(rowLimit)) {
                return rowLimit;
            }
            if (RowHelper.OOV(rowLimit)) {
                SqlQueryStatement select = request.GetQuery().GetQuery().GetSelect();
                if (select.GetCriteria() != null || select.IsJoinQuery() || select.IsDistinct() || select.GetGroupBy().Size() > 0 || select.GetOrderBy().Size() > 0) {
                    return 0;
                }
                foreach (SqlColumn column in select.GetColumns()) {
                    if (column is SqlFormulaColumn && ColumnResolver.B(column.GetColumnName())) {
                        return 0;
                    }
                }
            }
            return rowLimit;
        }

        public PushdownAnalyzer GetWhere() { return analyzer; }

        public ConditionVisitor GetScope() { return scope; }

        /// <summary>A leading '@' (or '?' before a name) is dropped on both sides; without parameters, flag 2 gives "0" for any name.</summary>
        public QueryParameter FindParameter(string name) {
            if (parameters == null || parameters.Count == 0) {
                if (RowHelper.OOr(rowLimit)) {
                    return new QueryParameter(name, 16, "0");
                }
                throw new Exception("Parameters not assigned");
            }
            name = StripPrefix(name);
            foreach (QueryParameter parameter in parameters) {
                if (NameComparer.K(name, StripPrefix(parameter.GetName()))) {
                    return parameter;
                }
            }
            throw new Exception("Parameter '" + name + "' not found");
        }

        private static string StripPrefix(string name) {
            return name[0] == '@' || (name[0] == '?' && name.Length > 1) ? name.Substring(1) : name;
        }

        public SqlTable GetTable() { return table; }

        public PlanContext GetJoin() { return analyzer.GetResolverCache(); }

        public QueryOptions GetOrderBy() { return analyzer.GetExecutionContext(); }

        /// <summary>The connection's writing (true) or reading converter, copied once on first use.</summary>
        public ConverterEngine GetSubQuery(bool writing) {
            if (writing) {
                if (writingEngine == null) {
                    writingEngine = connection.GetPrimaryAccess().Clone();
                }
                return writingEngine;
            }
            if (readingEngine == null) {
                readingEngine = connection.GetSecondaryAccess().Clone();
            }
            return readingEngine;
        }

        public IValueConverter GetValueConverter(bool writing) { return writing ? writingConverter : readingConverter; }

        public bool HasAggregates() { return useMirorelTime; }

        public GroupingClause GetGroupBy() { return columnOrder; }

        public IRowComparer GetHaving() { return termOrder; }

        public bool IsCorrelated() { return !caseSensitive; }

        public bool IsDistinct() { return distinct; }

        public void SetDistinct(bool value) { distinct = value; }

        public void AddSubQuery(SqlSubQueryExpression expression, SubQueryValueSet values) {
            if (subQueries == null) {
                subQueries = new SubQueryTracker();
            }
            subQueries.Track(expression, values);
        }

        public bool HasLimit() { return subQueries != null && subQueries.TryAdvance(0); }

        public bool HasOffset() { return subQueries != null && subQueries.AnyOpen(); }

        /// <summary>The sub-queries of a run in the order first met; their batches are walked like the digits of a counter.</summary>
        private sealed class SubQueryTracker {
            private readonly KeyValueMap<SqlSubQueryExpression, SubQueryValueSet> values = new KeyValueMap<SqlSubQueryExpression, SubQueryValueSet>();
            private readonly ItemList2<SqlSubQueryExpression> order = new ItemList2<SqlSubQueryExpression>();

            public void Track(SqlSubQueryExpression expression, SubQueryValueSet set) {
                if (!values.ContainsKey(expression)) {
                    order.Add(expression);
                }
                values.Put(expression, set);
            }

            public bool TryAdvance(int index) {
                if (index >= order.Count) {
                    return false;
                }
                SubQueryValueSet set = values.Get(order[index]);
                if (set.ClearCache(false)) {
                    return true;
                }
                if (TryAdvance(index + 1)) {
                    set.ClearCache(true);
                    return true;
                }
                return false;
            }

            public bool AnyOpen() {
                foreach (SqlSubQueryExpression expression in order) {
                    if (values.Get(expression).KeepsResultOpen()) {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>The order of a plan's terms (088's Criteria2.CriteriaOrder, 087's CriteriaTerm.TermComparer): by their column
    /// or constant in the query context, then by operator; equal terms compare as 0, which drops duplicates.</summary>
    internal sealed class TermOrder : IRowComparer {
        private readonly IQueryContext context;

        public TermOrder(IQueryContext context) {
            this.context = context;
        }

        public IQueryContext GetExpression() { return context; }

        public int Compare(WeightedJoinTerm first, WeightedJoinTerm second) {
            if (first == second) {
                return 0;
            }
            int order = first.GetColumn().GetItem().CompareTo(second.GetColumn().GetItem(), context);
            if (order != 0) {
                return order;
            }
            return first.GetRank() - second.GetRank();
        }
    }

    /// <summary>The join builder of a UNION (087's UnionLimitOffset): the limit and offset of the union statement.</summary>
    internal class UnionResultCursor : JoinQueryBuilder {
        internal UnionResultCursor(IQueryContext context, ExecutionScope scope, JoinContext2 joinContext) : base(context, scope, joinContext) {
        }

        protected override int GetLimit2(StatementNode<IQueryContext> node) {
            return ((SqlSelectUnionStatement)node.GetStatement()).GetLimit();
        }

        protected override int GetOffset2(StatementNode<IQueryContext> node) {
            return ((SqlSelectUnionStatement)node.GetStatement()).GetOffset();
        }
    }
}
