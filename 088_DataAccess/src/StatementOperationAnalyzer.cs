/*
 * Sorts what the engine reports as unsupported in a statement into lists keyed by OperationRank.
 * It then keeps `rank` as the lowest key present. Analyze fills that state, and the Can*, HasWhere
 * and GetRankState queries read it afterwards. ContainsReference walks expression trees to tell
 * whether an element appears directly or inside an aggregate, and Classify uses it to place each
 * element. CreateResultSet tries a fixed chain of rewriters and runs the first one that builds an
 * executor.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
	internal partial class StatementOperationAnalyzer {
		 public StatementOperationAnalyzer(SqlStatement statement, IConnectionHost host, QueryOptionsBase options) {
			 this.statement = statement;
			 metaCache = new ColumnMetaCache(host);
			 this.options = options;
			 this.host = host;
		 }

		 /// <summary>
		 /// Order matters: engine results are read, default buckets are seeded, elements are
		 /// classified, engine buckets are reclassified, constant columns are sorted, and the rank
		 /// is computed last.
		 /// </summary>
		 internal void Analyze(IQueryEvaluationResult evaluation, bool forceWhere) {
			 operations = EngineResultForms.FromEngine(evaluation.GetUnsupportedOperations());
			 ItemList2<object> elements = EngineResultForms.FromEngine(evaluation.GetUnsupportedElements());
			 resultInfo = evaluation.GetResultInfo();
			 executionTips = EngineResultForms.FromEngine(evaluation.GetExecutionTips());
			 hasOperations = operations != null;
			 if (!hasOperations) {
				 operations = new KeyValueMap<OperationRank, ItemList2<object>>();
				 // && binds tighter, so this reads None OR (Partial AND no elements).
				 if (resultInfo == ResultInfo.None || resultInfo == ResultInfo.Partial && elements == null) {
					 forceWhere = true;
				 } else {
					 // Seeds an empty Offset bucket. The key alone makes UpdateRank consider
					 // Offset, while GetRankState treats the empty list as Unsupported.
					 operations.x(OperationRank.Offset, new ItemList2<object>());
				 }
			 }
			 // Adds the marker only when no Where bucket exists, so a reported Where list is left
			 // as is.
			 if (forceWhere && !operations.ContainsKey((object) OperationRank.Where)) {
				 ItemList2<object> markers = new ItemList2<object>();
				 markers.Add(SqlQueryEvaluator2.WhereMarker);
				 operations.x(OperationRank.Where, markers);
			 }
			 AddElements(elements);
			 // Only engine-reported buckets are rechecked. Elements that classify lower are copied
			 // into the lower bucket and remain in the original one.
			 if (hasOperations) {
				 Reclassify(OperationRank.SelectListItem);
				 Reclassify(OperationRank.Having);
			 }
			 ClassifyColumns(statement.GetColumns());
			 UpdateRank();
		 }

		 private void AddElements(ItemList2<object> elements) {
			 if (elements == null) {
				 return;
			 }
			 using (ItemEnumerator<object> enumerator = (elements).i()) {
				 while (enumerator.MoveNext()) {
					 object element = enumerator.Current;
					 OperationRank elementRank = Classify(element);
					 AddOperation(element, elementRank);
				 }
			 }
		 }

		 /// <summary>
		 /// Constant columns are added to NoTableSelectListItem. They are then filtered out of
		 /// SelectListItem, whose list is replaced only when at least one non-constant item
		 /// remains.
		 /// </summary>
		 private void ClassifyColumns(SqlCollection<SqlColumn> columns) {
			 foreach (SqlColumn column in columns) {
				 if (column is SqlConstantColumn) {
					 AddOperation(column, OperationRank.NoTableSelectListItem);
				 }
			 }
			 ItemList2<object> selectItems = operations.J(OperationRank.SelectListItem);
			 if (selectItems != null) {
				 ItemList2<object> remaining = new ItemList2<object>();
				 using (ItemEnumerator<object> enumerator = (selectItems).i()) {
					 while (enumerator.MoveNext()) {
						 object item = enumerator.Current;
						 if (!(item is SqlConstantColumn)) {
							 remaining.Add(item);
						 }
					 }
				 }
				 if (remaining.tG() > 0) {
					 operations.x(OperationRank.SelectListItem, remaining);
				 }
			 }
		 }

		 /// <summary>
		 /// Creates the bucket on first use; repeated elements are appended again.
		 /// </summary>
		 protected void AddOperation(object element, OperationRank operationRank) {
			 ItemList2<object> list = GetOperations(operationRank);
			 if (list == null) {
				 list = new ItemList2<object>();
				 operations.x(operationRank, list);
			 }
			 list.Add(element);
		 }

		 /// <summary>
		 /// Picks the smallest key, starting from Full. `rank` is only ever lowered, so with no
		 /// keys it stays as it was.
		 /// </summary>
		 private void UpdateRank() {
			 OperationRank lowest = OperationRank.Full;
			 foreach (OperationRank key in operations.i()) {
				 if (lowest.CompareTo(key) > 0) {
					 lowest = key;
				 }
			 }
			 if (rank.CompareTo(lowest) > 0) {
				 rank = lowest;
			 }
		 }

		 /// <summary>
		 /// Checks run in a fixed order and the first match wins: markers, WHERE, HAVING,
		 /// subqueries, joins, operation expressions, select list, ORDER BY items, limit and
		 /// offset, ORDER BY and GROUP BY, then union clauses.
		 /// </summary>
		 private OperationRank Classify(object element) {
			 if (element == SqlQueryEvaluator2.WhereMarker) {
				 return OperationRank.Where;
			 }
			 if (element == SqlQueryEvaluator2.Sentinel) {
				 return OperationRank.Grouping;
			 }
			 if (ContainsReference(statement.GetCriteria(), element) != MatchState.None) {
				 return OperationRank.Where;
			 }
			 if (statement is SqlSelectStatement) {
				 MatchState havingMatch = ContainsReference(((SqlSelectStatement) statement).GetHavingClause(), element);
				 switch (havingMatch) {
				 case MatchState.None:
					 break;
				 // A direct HAVING reference ranks as Having, while one inside an aggregate ranks
				 // as Grouping.
				 case MatchState.Direct:
					 return OperationRank.Having;
				 default:
					 return OperationRank.Grouping;
				 }
			 }
			 if (element is SqlSubQueryExpression || element is SqlConditionExists || element is SqlConditionInSelect) {
				 return OperationRank.SubSelect;
			 }
			 if (element is SqlJoin) {
				 return OperationRank.Join;
			 }
			 // Walks the join chain until a table has no join; this requires the statement to have
			 // a table.
			 SqlTable table = statement.GetTable();
			 SqlJoin join = table.GetJoin();
			 while (join != null) {
				 table = join.GetTable();
				 if (ContainsReference(join.GetCondition(), element) != MatchState.None) {
					 return OperationRank.Join;
				 }
				 join = table.GetJoin();
			 }
			 // Operation expressions not matched by an earlier check rank as None and skip the
			 // select-list check.
			 if (element is SqlOperationExpression) {
				 return OperationRank.None;
			 }
			 if (element is SqlExpression) {
				 foreach (SqlColumn column in statement.GetColumns()) {
					 MatchState columnMatch = ContainsReference(column, element);
					 switch (columnMatch) {
					 case MatchState.None:
						 continue;
					 // A direct select-list reference ranks as NoTableSelectListItem, while one
					 // inside an aggregate ranks as SelectListItem.
					 case MatchState.Direct:
						 return OperationRank.NoTableSelectListItem;
					 default:
						 return OperationRank.SelectListItem;
					 }
				 }
			 }
			 if (element is SqlOrderSpec) {
				 return OperationRank.OrderBy;
			 }
			 if (statement is SqlSelectStatement) {
				 // Limit and offset are matched by reference identity, not by value.
				 if (((SqlSelectStatement) statement).GetLimitExpr() == element) {
					 return OperationRank.Limit;
				 }
				 if (((SqlSelectStatement) statement).GetOffsetExpr() == element) {
					 return OperationRank.Offset;
				 }
				 // ORDER BY: direct gives OrderBy, inside an aggregate gives Grouping, and no
				 // match falls through to the GROUP BY scan.
				 MatchState orderMatch = FindInOrderBy(((SqlSelectStatement) statement).GetOrderBy(), element);
				 switch (orderMatch) {
				 case MatchState.Direct:
					 return OperationRank.OrderBy;
				 case MatchState.None:
					 SqlCollection<SqlExpression> groupBy = ((SqlSelectStatement) statement).GetGroupBy();
					 if (groupBy == null) {
						 break;
					 }
					 foreach (SqlExpression expression in groupBy) {
						 if (ContainsReference(expression, element) != MatchState.None) {
							 return OperationRank.Grouping;
						 }
					 }
					 break;
				 default:
					 return OperationRank.Grouping;
				 }
			 }
			 if (statement is SqlSelectUnionStatement) {
				 if (((SqlSelectUnionStatement) statement).GetLimitExpr() == element) {
					 return OperationRank.Limit;
				 }
				 if (((SqlSelectUnionStatement) statement).GetOffsetExpr() == element) {
					 return OperationRank.Offset;
				 }
				 MatchState unionMatch = FindInOrderBy(((SqlSelectUnionStatement) statement).GetOrderBy(), element);
				 switch (unionMatch) {
				 case MatchState.None:
					 break;
				 case MatchState.Direct:
					 return OperationRank.OrderBy;
				 default:
					 return OperationRank.Grouping;
				 }
			 }
			 return OperationRank.None;
		 }

		 /// <summary>
		 /// Enumerating the bucket while adding is only possible because elements go to a strictly
		 /// lower rank, hence a different list.
		 /// </summary>
		 private void Reclassify(OperationRank operationRank) {
			 ItemList2<object> list = operations.J(operationRank);
			 if (list == null) {
				 return;
			 }
			 using (ItemEnumerator<object> enumerator = (list).i()) {
				 while (enumerator.MoveNext()) {
					 object element = enumerator.Current;
					 OperationRank elementRank = Classify(element);
					 if (operationRank.CompareTo(elementRank) > 0) {
						 AddOperation(element, elementRank);
					 }
				 }
			 }
		 }

		 /// <summary>
		 /// Returns the first non-None match across the order specs.
		 /// </summary>
		 private MatchState FindInOrderBy(SqlCollection<SqlOrderSpec> orderBy, object element) {
			 if (orderBy != null) {
				 foreach (SqlOrderSpec spec in orderBy) {
					 MatchState match = ContainsReference(spec.GetExpr(), element);
					 if (match != MatchState.None) {
						 return match;
					 }
				 }
			 }
			 return MatchState.None;
		 }

		 private QueryExecutor2 TryBuild(FunctionResolverBase resolver, EvaluationContext context) {
			 return resolver.BuildCall(context);
		 }

		 private void Release(QueryExecutor2 executor) {}

		 /// <summary>
		 /// When `rank` equals the queried rank, a non-empty bucket is Partial except for Limit and
		 /// Offset, and anything else is Unsupported. A queried rank above `rank` is Unsupported,
		 /// and one below it is Supported.
		 /// </summary>
		 private RankState GetRankState(OperationRank operationRank) {
			 if (rank.CompareTo(operationRank) == 0) {
				 ItemList2<object> list = GetOperations(operationRank);
				 if (list == null) {
					 return RankState.Unsupported;
				 }
				 if (list.tG() > 0 && operationRank != OperationRank.Limit && operationRank != OperationRank.Offset) {
					 return RankState.Partial;
				 }
				 return RankState.Unsupported;
			 }
			 if (rank.CompareTo(operationRank) <= 0) {
				 return RankState.Unsupported;
			 }
			 return RankState.Supported;
		 }

		 /// <summary>
		 /// Matches by reference. An aggregate formula that is itself the element gives
		 /// InAggregate. The search recurses through conditions, criteria, NOT, subquery bodies,
		 /// formula parameters and operations, left side first. A hit inside an aggregate's
		 /// parameters is reported as InAggregate.
		 /// </summary>
		 public static MatchState ContainsReference(SqlExpression expression, object element) {
			 if (expression == null) {
				 return MatchState.None;
			 }
			 if (element == expression) {
				 if (!(expression is SqlFormulaColumn && SelectBinder.IsAggregateFunction(((SqlFormulaColumn) expression).GetColumnName()))) {
					 return MatchState.Direct;
				 }
				 return MatchState.InAggregate;
			 }
			 if (expression is SqlCondition) {
				 SqlCondition condition = (SqlCondition) expression;
				 MatchState leftMatch = ContainsReference(condition.GetLeft(), element);
				 if (leftMatch != MatchState.None) {
					 return leftMatch;
				 }
				 return ContainsReference(condition.GetRight(), element);
			 }
			 if (expression is SqlCriteria) {
				 SqlCriteria criteria = (SqlCriteria) expression;
				 MatchState leftMatch = ContainsReference(criteria.GetLeft(), element);
				 if (leftMatch != MatchState.None) {
					 return leftMatch;
				 }
				 return ContainsReference(criteria.GetRight(), element);
			 }
			 if (expression is SqlConditionNot) {
				 return ContainsReference(((SqlConditionNot) expression).GetCondition(), element);
			 }
			 if (expression is SqlSubQueryExpression && ((SqlSubQueryExpression) expression).GetQuery() == element) {
				 return MatchState.Direct;
			 }
			 if (expression is SqlFormulaColumn) {
				 SqlFormulaColumn formula = (SqlFormulaColumn) expression;
				 bool isAggregate = SelectBinder.IsAggregateFunction(formula.GetColumnName());
				 foreach (SqlExpression parameter in formula.GetParameters()) {
					 MatchState parameterMatch = ContainsReference(parameter, element);
					 if (parameterMatch != MatchState.None) {
						 return isAggregate ? MatchState.InAggregate : parameterMatch;
					 }
				 }
			 } else if (expression is SqlOperationExpression) {
				 SqlOperationExpression operation = (SqlOperationExpression) expression;
				 MatchState leftMatch = ContainsReference(operation.GetLeft(), element);
				 if (leftMatch != MatchState.None) {
					 return leftMatch;
				 }
				 MatchState rightMatch = ContainsReference(operation.GetRight(), element);
				 if (rightMatch != MatchState.None) {
					 return rightMatch;
				 }
			 }
			 return MatchState.None;
		 }

		 public bool IsUnsupported() {
			 return hasOperations;
		 }

		 /// <summary>
		 /// When the engine reported no operations, limit is allowed only with no Limit entries, a
		 /// Partial result and no positive offset.
		 /// </summary>
		 public bool CanLimit(int offset) {
			 if (!hasOperations) {
				 ItemList2<object> list = GetOperations(OperationRank.Limit);
				 return (list == null || list.tG() == 0) && resultInfo == ResultInfo.Partial && !(offset > 0);
			 }
			 return GetRankState(OperationRank.Limit) == RankState.Supported;
		 }

		 public bool CanOffset() {
			 return GetRankState(OperationRank.Offset) == RankState.Supported;
		 }

		 /// <summary>
		 /// Checks run in sequence: order by supported, no result info, where unsupported, then any
		 /// ORDER BY, grouping, HAVING or join entries blocking.
		 /// </summary>
		 public bool CanPushDownOrder() {
			 if (GetRankState(OperationRank.OrderBy) == RankState.Supported) {
				 return true;
			 }
			 if (resultInfo == ResultInfo.None) {
				 return false;
			 }
			 if (GetRankState(OperationRank.Where) == RankState.Unsupported) {
				 return false;
			 }
			 ItemList2<object> list = GetOperations(OperationRank.OrderBy);
			 if (list != null && list.tG() > 0) {
				 return false;
			 }
			 list = GetOperations(OperationRank.Grouping);
			 if (list != null && list.tG() > 0) {
				 return false;
			 }
			 list = GetOperations(OperationRank.Having);
			 if (list != null && list.tG() > 0) {
				 return false;
			 }
			 list = GetOperations(OperationRank.Join);
			 if (list != null && list.tG() > 0) {
				 return false;
			 }
			 // Past those checks, an engine-reported list means yes. Otherwise only a single-table
			 // select with ORDER BY, no grouping and no HAVING qualifies, and only when a present
			 // limit or offset expression has bucket entries.
			 if (hasOperations) {
				 return true;
			 }
			 if (!(statement is SqlSelectStatement)) {
				 return false;
			 }
			 SqlSelectStatement select = (SqlSelectStatement) statement;
			 if (select.IsJoinQuery()) {
				 return false;
			 }
			 if (select.GetHavingClause() != null) {
				 return false;
			 }
			 SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
			 if (groupBy != null && groupBy.Size() > 0) {
				 return false;
			 }
			 SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
			 if (orderBy == null || orderBy.Size() == 0) {
				 return false;
			 }
			 if (select.GetLimitExpr() != null) {
				 list = GetOperations(OperationRank.Limit);
				 if (list != null && list.tG() > 0) {
					 return true;
				 }
			 }
			 if (select.GetOffsetExpr() != null) {
				 list = GetOperations(OperationRank.Offset);
				 if (list != null && list.tG() > 0) {
					 return true;
				 }
			 }
			 return false;
		 }

		 public bool HasWhere() {
			 return GetRankState(OperationRank.Where) != RankState.Unsupported;
		 }

		 /// <summary>
		 /// Returns null, not an empty list, when the rank has no bucket.
		 /// </summary>
		 public ItemList2<object> GetOperations(OperationRank operationRank) {
			 if (!operations.ContainsKey(operationRank)) {
				 return null;
			 }
			 return operations.J(operationRank);
		 }

		 public ResultInfo GetResultInfo() {
			 return resultInfo;
		 }

		 public SqlStatement GetStatement2() {
			 return statement;
		 }

		 public OperationRank GetRank() {
			 return rank;
		 }

		 /// <summary>
		 /// Rewriters are tried in order: count/sum, min/max, cross apply, CTE, then slicing (only
		 /// with reported operations and a limited statement), and finally the generic rewriter.
		 /// The first executor built runs with `limit`; null means none applied.
		 /// </summary>
		 public IResultSet CreateResultSet(FormulaQuery query, int limit, EvaluationContext context, IConnectionHost connectionHost) {
			 QueryExecutor2 executor = null;
			 try {
				 SqlQueryStatement select = query.GetQuery().GetQuery().GetSelect();
				 IFunctionResolver functionResolver = connectionHost.GetFunctionResolver(select);
				 FunctionResolverBase resolver = new CountSumRewriter(query, functionResolver);
				 executor = TryBuild(resolver, context);
				 if (executor != null) {
					 return executor.Execute(limit);
				 }
				 resolver = new MinMaxRewriter(query, functionResolver);
				 executor = TryBuild(resolver, context);
				 if (executor != null) {
					 return executor.Execute(limit);
				 }
				 resolver = new CrossApplyRewriter(query, functionResolver);
				 executor = TryBuild(resolver, context);
				 if (executor != null) {
					 return executor.Execute(limit);
				 }
				 resolver = new CteStatementRewriter(query, functionResolver);
				 executor = TryBuild(resolver, context);
				 if (executor != null) {
					 return executor.Execute(limit);
				 }
				 if (hasOperations && query.GetQuery().GetQuery().GetStatement() is LimitedQueryStatement) {
					 resolver = new QuerySlicer(query, functionResolver, this);
					 executor = TryBuild(resolver, context);
					 if (executor != null) {
						 return executor.Execute(limit);
					 }
				 }
				 if (hasOperations || rank == OperationRank.None) {
					 resolver = new DelegatingRewriter(QueryRewriter.CreateRewriter(this), query, functionResolver);
					 executor = TryBuild(resolver, context);
					 if (executor != null) {
						 return executor.Execute(limit);
					 }
				 }
				 return null;
			 } finally {
				 Release(executor);
			 }
		 }

		 public object GetExecutionTip(ISqlCloneable element) {
			 if (executionTips != null && executionTips.ContainsKey(element)) {
				 return executionTips.J(element);
			 }
			 return null;
		 }

		 public ColumnMetaCache GetAdapter() {
			 return metaCache;
		 }

		 public QueryOptionsBase GetContext() {
			 return options;
		 }

		 public IConnectionHost GetFunctionResolver() {
			 return host;
		 }

		 private SqlStatement statement;
		 /// <summary>
		 /// Starts at Full and is only lowered by UpdateRank.
		 /// </summary>
		 private OperationRank rank = OperationRank.Full;
		 private KeyValueMap<OperationRank, ItemList2<object>> operations = new KeyValueMap<OperationRank, ItemList2<object>>();
		 /// <summary>
		 /// True when the engine reported unsupported operations itself; IsUnsupported returns it.
		 /// </summary>
		 private bool hasOperations;
		 private ResultInfo resultInfo = ResultInfo.None;
		 private KeyValueMap<object, object> executionTips;
		 private ColumnMetaCache metaCache;
		 private QueryOptionsBase options;
		 private IConnectionHost host;
	}
}
