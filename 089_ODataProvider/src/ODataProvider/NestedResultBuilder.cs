// NestedResultBuilder, the second builder that PushdownAnalyzer.CreateResultSet tries, like its readable twins 087's and
// 088's MinMaxRewriter (the second in their lists too): a one-table SELECT of only MIN(column) or MAX(column), the same
// function on the same column for those the source does not run, becomes a MIN or MAX over a sub-select of that column
// sorted ascending for MIN, descending for MAX, with LIMIT 1; it runs only when the source can run the query, and when
// only partly, when it can also run the ORDER BY (087: the scope's RunQuery, a PushdownAnalyzer over the scope's
// connection and options, CanUseTopLevelOrder, here CanPushOrderBy). RunQuery is ExecutionScope's (087's IDataSession's).
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial interface ExecutionScope {
        IQueryEvaluationResult RunQuery(SQLQuery query);
    }

    internal sealed class NestedResultBuilder : TableAggregateResolver {
        private const string MIN = "MIN";
        private const string MAX = "MAX";
        private readonly ItemList2<SqlFormulaColumn> unpushedColumns = new ItemList2<SqlFormulaColumn>();

        public NestedResultBuilder(ExecutionRequest request, IFunctionResolver resolver) : base(request, resolver) {
        }

        protected override SqlQueryStatement BuildStatement(ExecutionRequest request) {
            SqlQueryStatement query = request.GetQuery().GetQuery().GetSelect();
            if (!(query is SqlSelectStatement)) {
                return null;
            }
            if (query.GetGroupBy() != null && query.GetGroupBy().Size() > 0) {
                return null;
            }
            if (query.GetOrderBy() != null && query.GetOrderBy().Size() > 0) {
                return null;
            }
            SqlSelectStatement select = (SqlSelectStatement)query;
            if (select.GetHavingClause() != null) {
                return null;
            }
            SqlCollection<SqlTable> tables = select.GetTables();
            if (tables == null || tables.Size() != 1) {
                return null;
            }
            SqlTable table = query.GetTable();
            if (table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable()) {
                return null;
            }
            foreach (SqlColumn column in query.GetColumns()) {
                if (!IsMinOrMax(column)) {
                    return null;
                }
            }
            SqlGeneralColumn columnRef = null;
            SqlFormulaColumn function = null;
            SqlCollection<SqlColumn> innerColumns = null;
            foreach (SqlFormulaColumn formula in unpushedColumns) {
                SqlCollection<SqlExpression> parameters = formula.GetParameters();
                if (parameters == null || parameters.Size() > 1) {
                    return null;
                }
                SqlGeneralColumn parameter = parameters.Get(0) as SqlGeneralColumn;
                if (parameter == null) {
                    return null;
                }
                if (columnRef == null) {
                    columnRef = parameter;
                    function = formula;
                } else if (!NameComparer.K(columnRef.GetColumnName(), parameter.GetColumnName()) || !NameComparer.K(function.GetColumnName(), formula.GetColumnName())) {
                    return null;
                }
                if (innerColumns == null) {
                    innerColumns = new SqlCollection<SqlColumn>();
                }
                innerColumns.Add(new SqlGeneralColumn((SqlTable)table.Clone(), parameter.GetColumnName(), formula.GetAlias()));
            }
            // Nothing to rewrite when the source runs every MIN/MAX itself.
            if (columnRef == null) {
                return null;
            }
            bool isMin = NameComparer.K(function.GetColumnName(), MIN);
            SqlSelectStatement inner = (SqlSelectStatement)select.Clone();
            inner.SetColumns(innerColumns);
            SqlCollection<SqlOrderSpec> order = new SqlCollection<SqlOrderSpec>();
            order.Add(new SqlOrderSpec(new SqlGeneralColumn((SqlTable)table.Clone(), columnRef.GetColumnName()), isMin ? SortOrder.Asc : SortOrder.Desc, true, false));
            inner.SetOrderBy(order);
            inner.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "1"));
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in innerColumns) {
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                parameters.Add(new SqlGeneralColumn(column.GetAlias()));
                outerColumns.Add(new SqlFormulaColumn(isMin ? MIN : MAX, parameters));
            }
            SqlSelectStatement outer = new SqlSelectStatement(select.GetDialectProcessor());
            outer.SetTable(new SqlTable(inner, null, table.GetAlias()));
            outer.SetColumns(outerColumns);
            return outer;
        }

        private bool IsMinOrMax(SqlExpression expression) {
            IFunction function = FindAggregate(expression);
            if (function == null) {
                return false;
            }
            if (NameComparer.K(function.GetName(), MIN) || NameComparer.K(function.GetName(), MAX)) {
                SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)expression).GetParameters();
                if (parameters != null && parameters.Size() == 1 && parameters.Get(0) is SqlGeneralColumn) {
                    if (!IsServerAggregate(function)) {
                        unpushedColumns.Add((SqlFormulaColumn)expression);
                    }
                    return true;
                }
            }
            return false;
        }

        protected override QueryResult CreateResult(ExecutionScope scope, ExecutionRequest request, bool cached) {
            SQLQuery query = request.GetQuery();
            IQueryEvaluationResult evaluation = scope.RunQuery(query);
            ResultInfo info = evaluation.GetResultInfo();
            if (info == ResultInfo.None) {
                return null;
            }
            if (info == ResultInfo.Partial) {
                PushdownAnalyzer analyzer = new PushdownAnalyzer(query.GetQuery().GetStatement(), scope.GetConnection(), scope.Vx());
                analyzer.Analyze(evaluation, false);
                if (!analyzer.CanPushOrderBy()) {
                    return null;
                }
            }
            return base.CreateResult(scope, request, cached);
        }
    }

    internal static class PushdownAnalyzerNames {
        /// <summary>The execution tip of an element (087's QueryPlan read as CW, GetTip, at the same place of its QueryPlanner).</summary>
        public static object Q(this PushdownAnalyzer analyzer, ISqlCloneable element) { return analyzer.GetExecutionTip(element); }
    }
}
