// The result builders that PushdownAnalyzer.CreateResultSet tries in turn, like their readable twins in 088, which
// StatementOperationAnalyzer.CreateResultSet tries in the same order over the same bases (088's FunctionResolverBase
// and TableFunctionResolver are 089's AggregateResolverBase and TableAggregateResolver: ResolveAggregate/FindAggregate,
// IsServerSideCall/IsServerAggregate, BuildCall/Execute; FormulaQuery is ExecutionRequest, EvaluationContext is
// ExecutionScope, QueryExecutor2 is QueryResult; 088's CteStatementRewriter stands at the place of 089's
// CteAwareQueryBuilder, and 089's TableChecker.u is 088's CrossApplyRewriter.HasSyntheticCrossApplyName):
// QueryResult runs the rewritten request on the scope (088's QueryExecutor2: the query's text in the debug trace, the
// scope's x with the row count and "evaluate" the inverse of the cached flag (x, as the sub-queries call it;
// EvdeFen.ADO.NET.OData.cs calls it Execute), PlainResultBuilder (088's CountSumRewriter, first in both lists: a single-table SELECT of only COUNT(*) or SUM(1)
// with a one-comparison HAVING becomes a SELECT over a sub-select of COUNT(*), the HAVING a WHERE on that count) and
// FallbackResultBuilder (088's DelegatingRewriter, last: the statement of the strategy of the analysis, run nested or
// not as the strategy says). NestedResultBuilder (088's MinMaxRewriter) and TableChecker (CrossApplyRewriter) are in
// NestedResultBuilder.cs and TableChecker.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class QueryResult {
        private readonly ExecutionScope scope;
        private readonly ExecutionRequest request;
        private readonly bool cached;

        public QueryResult(ExecutionScope scope, ExecutionRequest request, bool cached) {
            this.scope = scope;
            this.request = request;
            this.cached = cached;
        }

        public IResultSet y(int rowCount) {
            if (DebugLog.aax) {
                DebugLog.d("*** Turned into the query ***\n\t" + request.GetQuery().GetQuery().GetStatement());
            }
            return scope.x(request, rowCount, !cached);
        }
    }

    internal sealed class PlainResultBuilder : TableAggregateResolver {
        private const string SUM = "SUM";
        private const string COUNT = "COUNT";
        private const int INTEGER_TYPE = 11;
        private readonly ItemList2<SqlFormulaColumn> aggregateColumns = new ItemList2<SqlFormulaColumn>();

        public PlainResultBuilder(ExecutionRequest request, IFunctionResolver resolver) : base(request, resolver) {
        }

        private static SqlFormulaColumn CreateCountColumn() {
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlWildcardColumn());
            return new SqlFormulaColumn(COUNT, parameters);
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
            SqlTable table = query.GetTable();
            if (table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable()) {
                return null;
            }
            foreach (SqlColumn column in query.GetColumns()) {
                if (!IsCountOrSumOfOne(column)) {
                    return null;
                }
            }
            SqlCriteria criteria = RewriteHaving(((SqlSelectStatement)query).GetHavingClause());
            if (criteria == null) {
                return null;
            }
            if (aggregateColumns.Ux() == 0) {
                return null;
            }
            SqlSelectStatement innerSelect = (SqlSelectStatement)query.Clone();
            SqlTable newTable = new SqlTable(null, null, query.GetTableName(), query.GetTable().GetAlias(), null, null, innerSelect, null, null, null);
            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in query.GetColumns()) {
                outerColumns.Add(new SqlGeneralColumn(newTable, CreateCountColumn().GetAlias(), column.GetAlias()));
            }
            SqlSelectStatement outerSelect = (SqlSelectStatement)query.Clone();
            outerSelect.SetHavingClause(null);
            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            innerColumns.Add(CreateCountColumn());
            innerSelect.SetHavingClause(null);
            innerSelect.SetColumns(innerColumns);
            outerSelect.SetTable(newTable);
            outerSelect.SetCriteria(criteria);
            outerSelect.SetColumns(outerColumns);
            return outerSelect;
        }

        private static bool IsIntegerConstant(SqlExpression expression, bool requireOne) {
            SqlValue value = expression.Evaluate();
            if (value != null && value.GetDataType() == INTEGER_TYPE) {
                if (!requireOne || value.GetValueAsInt(-1000) == 1) {
                    return true;
                }
            }
            return false;
        }

        private bool IsCountOrSumOfOne(SqlExpression expression) {
            IFunction function = FindAggregate(expression);
            if (function == null) {
                return false;
            }
            if (NameComparer.K(function.GetName(), COUNT) || NameComparer.K(function.GetName(), SUM)) {
                SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)expression).GetParameters();
                if (parameters != null && parameters.Size() == 1 && IsIntegerConstant(parameters.Get(0), true)) {
                    if (IsServerAggregate(function)) {
                        aggregateColumns.Add((SqlFormulaColumn)expression);
                    }
                    return true;
                }
            }
            return false;
        }

        private SqlCriteria RewriteHaving(SqlConditionNode having) {
            if (!(having is SqlCriteria)) {
                return null;
            }
            SqlCriteria criteria = (SqlCriteria)having;
            if (IsCountOrSumOfOne(criteria.GetLeft()) && IsIntegerConstant(criteria.GetRight(), false)) {
                return new SqlCriteria(new SqlGeneralColumn(CreateCountColumn().GetAlias()), criteria.GetOperator(), criteria.GetRight());
            }
            if (IsCountOrSumOfOne(criteria.GetRight()) && IsIntegerConstant(criteria.GetLeft(), false)) {
                return new SqlCriteria(criteria.GetLeft(), criteria.GetOperator(), new SqlGeneralColumn(CreateCountColumn().GetAlias()));
            }
            return null;
        }
    }

    internal sealed class FallbackResultBuilder : TableAggregateResolver {
        private readonly PushdownStrategy strategy;

        public FallbackResultBuilder(PushdownStrategy strategy, ExecutionRequest request, IFunctionResolver resolver) : base(request, resolver) {
            this.strategy = strategy;
        }

        protected override SqlQueryStatement BuildStatement(ExecutionRequest request) {
            return strategy.GetCachedQuery(request);
        }

        protected override QueryResult CreateResult(ExecutionScope scope, ExecutionRequest request, bool cached) {
            return base.CreateResult(scope, request, strategy.RequiresClientEvaluation());
        }
    }
}
