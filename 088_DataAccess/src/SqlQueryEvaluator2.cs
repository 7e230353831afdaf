/*
 * Decides how much of a parsed query a connection can run itself, grading it Complete, Partial or
 * None. SetConnection caches the connection's capability flags. CanExecute then walks the select
 * statement clause by clause, lowering one shared QueryEvaluationResult and recording each
 * unsupported piece both under its OperationRank and in a flat element list. Per-query state lives
 * in instance fields, which Evaluate resets and a lock on the instance guards. For IN criteria on
 * key or reference columns it may run a probe query through the host's evaluator and attach a
 * QuantifierState as an execution tip.
 */
namespace DataAccess {
	using System;
	using EvdeFen.Sql;
	/// <summary>
/// Evaluates a query against the SQL query capabilities of a connection.
/// By querying the sql capabilities of the connection you can determine at run time
/// if the query can be executed by the driver.
/// </summary>
internal class SqlQueryEvaluator2 : IQueryEvaluation {

		/// <summary>full support - can be executed by itself with no problems</summary>
		public static String FullCapability = "Full";

		/// <summary>partial support - can be executed, but some manual interpretation will be needed</summary>
		public static String PartialCapability = "Partial";

		/// <summary>no support - can be executed, but the provider won't entertain the formula</summary>
		public static String NoFormulaCapability = "NoFormula";

		/// <summary>
		/// Placeholder recorded under OperationRank.Where when a WHERE clause is graded Partial
		/// only because of the Partial criteria level. It gives the Where rank an element even
		/// though no specific condition failed.
		/// </summary>
		public static Object WhereMarker = new Object();

		public static Object Sentinel = new Object();

		/// <summary>
		/// Maps each rank to the objects that failed at it. Each Evaluate replaces it with a new
		/// map, and the result receives it only when the grade is not Complete.
		/// </summary>
		protected KeyValueMap<OperationRank, ItemList2<object>> UnsupportedOperations = new KeyValueMap<OperationRank, ItemList2<object>>();

		/// <summary>
		/// Criteria specifically for evaluation as being potentially but unsupported by provider.
		/// </summary>
		private ItemList2<SqlCriteria> inCriteria = new ItemList2<SqlCriteria>();

		/// <summary>
		/// Capability flags stay false until SetConnection runs SetCapabilities. Every
		/// Is...Supported check reads them.
		/// </summary>
		protected bool CountSupported, AvgSupported, MaxSupported, MinSupported, SumSupported, CountDistinctSupported, StdevSupported, StdevpSupported, VarSupported, VarpSupported;

		protected bool CrossJoinSupported, InnerJoinSupported, LeftJoinSupported, RightJoinSupported, FullJoinSupported, NaturalJoinSupported, CommaJoinSupported;

		protected bool OrderBySupported, GroupBySupported, HavingSupported, LimitSupported, OffsetSupported;

		protected bool SubQuerySupported, NestedTablesSupported;

		protected bool UnionSupported;
		/// <summary>The criteria capability level of the connection.</summary>
		protected String CriteriaCapability;

		/// <summary>The analyzed connection.</summary>
		protected IDataConnection Connection;

		/// <summary>
		/// Current query under evaluation. IsColumnSupported and IsExpressionSupported take its
		/// statement to get the function resolver, and the fallback table for unqualified IN
		/// criteria comes from its main select.
		/// </summary>
		protected SQLQuery CurrentQuery;
		/// <summary>
		/// Shared by every EvaluateStatement call of one evaluation, including both sides of a
		/// union, so the final grade is the worst one met anywhere.
		/// </summary>
		private QueryEvaluationResult result;
		virtual public IQueryEvaluationResult CanExecute(SQLQuery query) {
				// The lock serializes evaluations because all per-query state is held in fields.
				// Monitor locks are reentrant, so a nested CanExecute that ResolveCriterionValue
				// makes on this same instance from the same thread does not block.
				lock (this) {
						if (Connection is ProviderConnection) {
								ProviderConnection conn = (ProviderConnection)Connection;
								// For a provider connection, the connection's API-call columns are
								// removed from the query first, so they are not graded.
								return Evaluate(ProviderHelpers.RemoveKnownColumns(query, conn.GetApiCallColumns()));
						}
						
					return Evaluate(query);
				}
		}
		
		virtual public IQueryEvaluationResult CanExecuteCUD(SQLQuery query) {
			// Insert, update and delete are graded None without looking at the query.
			return new QueryEvaluationResult(ResultInfo.None);
		}

		/// <summary>
		/// The connection that is to be analyzed for query support.
		/// </summary>
		public void SetConnection(IDataConnection conn) {
			// Capabilities are read only here; options that change on the connection later are not
			// seen until SetConnection is called again.
			Connection = conn;
			SetCapabilities();
		}

		public IDataConnection GetConnection() {
			return Connection;
		}

		/// <summary>
		/// Resets the per-query state, including tips and UnsupportedOperations.
		/// </summary>
		private IQueryEvaluationResult Evaluate(SQLQuery query) {
			CurrentQuery = query;
			result = new QueryEvaluationResult(ResultInfo.Complete);
			UnsupportedElements = null;
			UnsupportedOperations = new KeyValueMap<OperationRank, ItemList2<object>>();
			tips = null;
			// Only command type 1 with a parsed statement is analysed. A missing statement gives
			// None, and any other command type, or a type-1 statement without a select, is
			// reported Complete. These early returns build fresh results rather than using the
			// field, so they carry no tips or unsupported lists.
			if (query.GetCommandType() == 1) {
				SqlParser parser = query.GetQuery();
				if (parser.GetStatement() == null) {
					return new QueryEvaluationResult(ResultInfo.None);
				}
				if (parser.GetSelect() != null) {
					return EvaluateStatement(parser.GetSelect());
				}
			}
			return new QueryEvaluationResult(ResultInfo.Complete);
		}
		
		protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement statement) {
			// Both union branches are graded into the same result and maps before the union itself
			// is checked. The union statement's own clauses are then checked below as well.
			if (statement is SqlSelectUnionStatement) {
				// rank op
				SqlSelectUnionStatement Union = (SqlSelectUnionStatement)statement;
				EvaluateStatement(Union.GetLeft());
				EvaluateStatement(Union.GetRight());
				if (!(IsUnionSupported(Union))) {
					result.UpdateResultInfo(ResultInfo.None);
					RecordUnsupported(null, OperationRank.Union);
				}
			} else
			if (statement is SqlSelectIntoStatement) 
			{
				// into clause (specialized union)
				result.UpdateResultInfo(ResultInfo.None);
				// SELECT INTO is always graded None; because the object is null, no element is
				// recorded for it.
				RecordUnsupported(null, OperationRank.None);
			}

			// Unsupported select-list items lower the grade only to Partial, while unsupported
			// tables, joins and unions give None.
			foreach (SqlColumn column in statement.GetColumns()) {
				if (!IsColumnSupported(column)) {
					result.UpdateResultInfo(ResultInfo.Partial);
					RecordUnsupported(column, OperationRank.SelectListItem);
				}
			}
			if (statement is SqlSelectStatement) {
				// A select statement checks every FROM table; other statement kinds check their
				// single table.
				foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables()) {
					if (!IsTableSupported(table)) {
						result.UpdateResultInfo(ResultInfo.None);
						RecordUnsupported(table, OperationRank.SubSelect);
					}
				}
			} else {
				if (!IsTableSupported(statement.GetTable())) {
					result.UpdateResultInfo(ResultInfo.None);
					RecordUnsupported(statement.GetTable(), OperationRank.SubSelect);
				}
			}
			
			SqlCollection<SqlJoin> joins = statement.GetJoins();

			if (joins != null) {
				foreach (SqlJoin join in joins) {
					if (!IsJoinSupported(join)) {
						result.UpdateResultInfo(ResultInfo.None);
						RecordUnsupported(join, OperationRank.Join);
					}
				}
			}
			if (statement is SqlSelectStatement) {
				SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
				// Two or more FROM tables form a comma join. Without comma-join support, the whole
				// table list is recorded under Join and the grade becomes None.
				if (tables != null && tables.Size() > 1) {
					if (!CommaJoinSupported) {
						result.UpdateResultInfo(ResultInfo.None);
						RecordUnsupported(tables, OperationRank.Join);
					}
				}
			}

			if (statement.GetCriteria() != null) {				
				// At the Partial criteria level, any WHERE makes the result Partial.
				// IsConditionSupported still runs so that unsupported subqueries get recorded. The
				// marker is added only if no Where entry exists yet, for instance from another
				// union branch.
				if (StringUtil.Iq(PartialCapability, CriteriaCapability)) {
					result.UpdateResultInfo(ResultInfo.Partial);
					IsConditionSupported(statement.GetCriteria());
					if (!UnsupportedOperations.ContainsKey(OperationRank.Where)) {
						RecordUnsupported(WhereMarker, OperationRank.Where);
					}
				} else {
					// At other levels, WHERE lowers the grade only when a condition actually
					// fails, and the rank is recorded without an element.
					if ((!IsConditionSupported(statement.GetCriteria()))) {
						result.UpdateResultInfo(ResultInfo.Partial);
						RecordUnsupported(null, OperationRank.Where);
					}
				}
				// Recollected per statement, so a union branch sees only its own IN criteria;
				// ResolveCriterionValue makes no tip when more than one is collected.
				inCriteria = new ItemList2<SqlCriteria>();
				CollectPushableCriteria(statement.GetCriteria());
				for (int i = 0; i < inCriteria.tG(); i++) {
					SqlCriteria criteria = inCriteria.yG(i);
					// The cast holds because CollectPushableCriteria keeps only criteria whose
					// left side is a SqlGeneralColumn. A column with no table falls back to the
					// main select's table.
					SqlTable table = ((SqlGeneralColumn)criteria.GetLeft()).GetTable();
					if (table == null) {
						table = CurrentQuery.GetQuery().GetSelect().GetTable();
					}
					// A ProviderException for one criterion leaves it without a tip, and the loop
					// moves on to the next.
					try {
						Object obj = ResolveCriterionValue(criteria, table, criteria.GetResolvedLeftName());
						if (obj!=null) {
							AddExecutionTip(criteria, obj);
						}
					} catch (ProviderException) {
					}				
				}
			}

			// Grouping, HAVING, ORDER BY and LIMIT failures lower the grade only to Partial.
			if (statement.GetGroupBy() != null) {
				foreach (SqlExpression expr in statement.GetGroupBy()) {
					if (!IsGroupingSupported(expr)) {
						result.UpdateResultInfo(ResultInfo.Partial);
						RecordUnsupported(expr, OperationRank.Grouping);
					}
				}
			}

			if (statement is SqlSelectStatement && ((SqlSelectStatement)statement).GetHavingClause() != null) {
				if ((!IsHavingSupported(((SqlSelectStatement)statement).GetHavingClause()))) {
					result.UpdateResultInfo(ResultInfo.Partial);
					RecordUnsupported(null, OperationRank.Having);
				}
			}

			if (statement.GetOrderBy() != null) {
				foreach (SqlOrderSpec spec in statement.GetOrderBy()) {
					if (!IsOrderSupported(spec)) {
						result.UpdateResultInfo(ResultInfo.Partial);
						RecordUnsupported(spec, OperationRank.OrderBy);
					}
				}
			}

			if ((statement.GetLimitExpr() != null) && (!IsLimitSupported(statement.GetLimitExpr()))) {
				result.UpdateResultInfo(ResultInfo.Partial);
				RecordUnsupported(statement.GetLimitExpr(), OperationRank.Limit);
			}

			if (statement.GetOffsetExpr() != null) {
				SqlExpression offsetExpr = statement.GetOffsetExpr();
				int offset = 0;
				// Only an offset that evaluates to a positive integer is checked. A
				// non-evaluatable offset, or a value that fails conversion, leaves offset at 0 or
				// below and is never flagged. Example: OFFSET 5 without offset support gives
				// Partial, while OFFSET 0 passes.
				if (offsetExpr.IsEvaluatable()) {
					SqlValue value_Renamed = offsetExpr.Evaluate();
					try {
						offset = value_Renamed.GetValueAsInt(-1);
					} catch (Exception) {
					}
				}
				if (offset > 0 && (!IsOffsetSupported(offsetExpr))) {
					result.UpdateResultInfo(ResultInfo.Partial);
					RecordUnsupported(statement.GetOffsetExpr(), OperationRank.Offset);
				}
			}

			// Hook called after all checks and before the lists are attached. Items an override
			// records reach the result only if the grade is already Partial or None.
			OnStatementEvaluated(statement);

			// Unsupported lists are attached only for Partial or None, while tips are always
			// attached, even when null.
			if ((result.GetResultInfo() == ResultInfo.Partial) || (result.GetResultInfo() == ResultInfo.None)) {
				result.SetUnsupportedElements(UnsupportedElements);
				result.SetUnsupportedOperations(UnsupportedOperations);
			}
			result.SetExecutionTips(tips);
			return result;
		}

		protected internal virtual bool IsJoinSupported(SqlJoin join) {
			// Join types not listed here count as unsupported.
			switch (join.GetJoinType()) {
				case JoinType.LEFT: 
					return this.LeftJoinSupported;
				case JoinType.RIGHT: 
					return this.RightJoinSupported;
				case JoinType.FULL: 
					return this.FullJoinSupported;
				case JoinType.INNER: 
					return this.InnerJoinSupported;
				case JoinType.CROSS: 
					return this.CrossJoinSupported;
				case JoinType.NATURAL: 
					return this.NaturalJoinSupported;
				case JoinType.COMMA: 
					return this.CommaJoinSupported;
			}
			return false;
		}

		protected internal virtual bool IsColumnSupported(SqlColumn column) {
			// For a formula, each aggregate name is matched case-insensitively against its flag
			// (COUNT_BIG follows COUNT). Next, the connection's function resolver must know the
			// name. Then nested formula parameters are checked recursively; non-formula parameters
			// are not checked.
			if (column is SqlFormulaColumn) {
				String fName = column.GetColumnName();
				column.GetTableName();
				if (!CountSupported) {
					if ("COUNT".Equals(fName, StringComparison.OrdinalIgnoreCase)
						|| "COUNT_BIG".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
						return false;
					}
				}
				if (!AvgSupported && "AVG".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!MaxSupported && "MAX".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!MinSupported && "MIN".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!SumSupported && "SUM".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!CountDistinctSupported && "COUNT_DISTINCT".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!StdevSupported && "STDEV".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!StdevpSupported && "STDEVP".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!VarSupported && "VAR".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				if (!VarpSupported && "VARP".Equals(fName, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}

				// A lookup that throws, returns null or returns a FunctionNames instance marks the
				// formula unsupported. Without a connection or resolver, this check is skipped.
				if (Connection != null) {
					IFunctionResolver functionResolver = Connection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
					if (functionResolver != null) {
						IFunction function = null;
						try {
							function = functionResolver.Lookup(column.GetColumnName(), 2, null);
						} catch (Exception) {
							function = null;
						}
						if (function == null || function is FunctionNames) {
							return false;
						}
					}
				}
				
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)column).GetParameters();
				// Example: SUM(AVG(x)) with sums supported but averages not fails at the inner
				// AVG.
				foreach (SqlExpression parameter in parameters) {
					if (parameter is SqlFormulaColumn) {
						if (!(IsColumnSupported((SqlColumn)parameter))) {
							return false;
						}
					}
				}
				
				return true;
			} else if (column is SqlSubQueryColumn) {
				// Subquery columns follow the subquery flag, plain columns always pass, and column
				// kinds not handled here fail.
				return this.SubQuerySupported;
			} else if (column is SqlGeneralColumn) {
				return true;
            } else if (column is SqlConstantColumn) {
                // Only a ProviderConnection can resolve constant columns; any other connection
                // type reports them as unsupported.
                return (Connection is ProviderConnection) && ((ProviderConnection)Connection).GetBoolOption(DbOptions.SourceResolvesConstantColumns, false);
			} else {
				return false;
			}
		}
		
		protected internal virtual bool IsTableSupported(SqlTable table)
		{
			// Nested query tables are allowed only with nested-table support. Function-valued
			// tables, CROSS APPLY, and names SqlUtilities.IsNoTable rejects are never supported.
			if (!this.NestedTablesSupported && table.IsNestedQueryTable())
			{
				return false;
			}
			
			if (table.IsFunctionValueTable())
			{
				return false;
			}
			
			if (table.HasCrossApply())
			{
				return false;
			}

			if (SqlUtilities.IsNoTable(table.GetName()))
			{
				return false;
			}

			return true;
		}

		protected internal virtual bool IsConditionSupported(SqlExpression condition) {
			if (condition is SqlCondition) {
				SqlCondition SqlCondition = (SqlCondition)condition;
				// Both sides are evaluated before combining, so unsupported subqueries on the
				// right are still recorded when the left side has already failed.
				bool left = IsConditionSupported(SqlCondition.GetLeft());
				bool right = IsConditionSupported(SqlCondition.GetRight());
				if (left && right) {
					return true;
				}
				
				return false;
			} else if (condition is SqlConditionNot) {
				return IsConditionSupported(((SqlConditionNot) condition).GetCondition());
			} else if (condition is SqlConditionExists) {
				return this.SubQuerySupported;
			} else if (condition is SqlConditionInSelect) {
				// IN (SELECT ...) needs subquery support, and also nested-table support when its
				// table is a nested query. On failure, the subquery is recorded as an unsupported
				// element.
				if ((!this.SubQuerySupported)||(!this.NestedTablesSupported && ((SqlConditionInSelect)condition).GetRightQuery().GetTable().IsNestedQueryTable())) {
					RecordUnsupportedElement(((SqlConditionInSelect)condition).GetRightQuery());
					return false;
				}
				return true;
			} else if (condition is SqlCriteria) {
				// Comparisons are inspected only at the NoFormula level or when subqueries are
				// unsupported. Otherwise every comparison passes, as does any expression kind not
				// handled here.
				if (StringUtil.Iq(NoFormulaCapability, CriteriaCapability) || !this.SubQuerySupported) {
					SqlCriteria criteria = (SqlCriteria) condition;
					bool left = IsExpressionSupported(criteria.GetLeft());
					bool right = IsExpressionSupported(criteria.GetRight());
					if (left && right) {
						return true;
					}
					return false;
				} else {
					return true;
				}
			} else {
				return true;
			}
		}

		protected internal virtual bool IsExpressionSupported(SqlExpression expr) {
			// Formulas are checked only at the NoFormula level, using the same resolver rule as
			// select columns. Formula parameters recurse here; other parameters go through
			// IsConditionSupported.
			if (expr is SqlFormulaColumn && StringUtil.Iq(NoFormulaCapability, CriteriaCapability)) {
				SqlFormulaColumn formula = (SqlFormulaColumn)expr;
				if (Connection != null) {
					IFunctionResolver functionResolver = Connection.GetFunctionResolver(CurrentQuery.GetQuery().GetStatement());
					if (functionResolver != null) {
						IFunction function = null;
						try {
							function = functionResolver.Lookup(formula.GetColumnName(), 2, null);
						} catch (Exception) {
							function = null;
						}
						if (function == null || function is FunctionNames) {
							return false;
						}
					}
				}

				SqlCollection<SqlExpression> parameters = formula.GetParameters();
				foreach (SqlExpression parameter in parameters) {
					if (expr is SqlFormulaColumn) {
						if (!(parameter is SqlFormulaColumn ? IsExpressionSupported(parameter) : IsConditionSupported(parameter))) {
							return false;
						}
					}
				}
				return true;
			} else if (expr is SqlSubQueryExpression) {
				// Without subquery support, a subquery expression is recorded as an unsupported
				// element.
				if (!SubQuerySupported) {
					RecordUnsupportedElement(expr);
				}
				return SubQuerySupported;
			} 
			return true;
		}
		
		protected internal virtual void CollectPushableCriteria(SqlExpression condition) {
			// Walks through AND/OR and NOT nodes and keeps only IN criteria (a literal list or IN
			// (SELECT ...)) whose left side is a plain column. These are the candidates for
			// execution tips.
			if (condition is SqlCondition) {
				SqlCondition SqlCondition = (SqlCondition)condition;
				CollectPushableCriteria(SqlCondition.GetLeft());
				CollectPushableCriteria(SqlCondition.GetRight());
				return;

			} 
			
			if (condition is SqlConditionNot) {
				SqlConditionNot sn = (SqlConditionNot)condition;
				CollectPushableCriteria(sn.GetCondition());
				return;
			}

			if (condition is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria)condition;
				if (((criteria.GetOperator() == ComparisonType.IN 
					&& criteria.GetRight() is SqlExpressionList)
					|| condition is SqlConditionInSelect) 
					&& criteria.GetLeft() is SqlGeneralColumn) {
					inCriteria.Add(criteria);
				}
			}
		}
				
		/// <summary>
		/// Attempts to resolve columns and evaluates the resulting where, if not fully decidable will return an object
		/// that can be used an execution tip.
		/// </summary>
		protected internal virtual Object ResolveCriterionValue(SqlCriteria whereCriteria, SqlTable table, String columnName) {
			try {
				bool isInList = whereCriteria.GetRight() is SqlExpressionList;
				// No tip is made when: more than one IN criterion was collected; a query slicer
				// option is set; a literal list has more than 10 items; or IsCriterionPushable
				// finds neither the criterion nor its right side among the unsupported elements.
				// Example: a lone IN list of 3 values whose right side was recorded unsupported
				// goes on to the probe.
				if((inCriteria.tG()>1)
					|| (Connection.GetDbOption(DbOptions.QuerySlicer)!=null)
					|| (isInList && ((SqlExpressionList)whereCriteria.GetRight()).GetExprList().Length>10
					|| IsCriterionPushable(whereCriteria))) {
					return null;
				}
				ColumnInfoCollection browser = ProviderHelpers.CreateColumnSet(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
				ColumnInfo column = browser.GetColumnByName(columnName);
				// Only key columns, or columns with a reference, are probed.
				if (browser.g(columnName) && (column.GetIsKey() || !StringUtil.IsNullOrEmpty(column.GetReference()))) {
					// BuildCriteriaChecker returns null for data types it has no literal for,
					// which means no tip.
					SqlSelectStatement Select = BuildCriteriaChecker(table, column);
					if (Select == null) {
						return null;
					}
					// The probe goes through the host's evaluator, which may be this same
					// instance. That call re-enters Evaluate and resets UnsupportedElements and
					// CurrentQuery, so the per-query state is saved and put back around it.
					QueryEvaluationResult outerResult = result;
					SQLQuery outerQuery = CurrentQuery;
					ItemList2<Object> outerElements = UnsupportedElements;
					KeyValueMap<OperationRank, ItemList2<object>> outerOperations = UnsupportedOperations;
					KeyValueMap<Object, Object> outerTips = tips;
					ItemList2<SqlCriteria> outerCriteria = inCriteria;
					bool probeComplete;
					try {
						// The probe is a type-1 query, so it takes the full EvaluateStatement path
						// of whichever evaluator the host returns.
						probeComplete = ((IConnectionHost)Connection).GetQueryEvaluation().CanExecute(new SQLQuery(new SqlParser(Select), 1)).GetResultInfo() == ResultInfo.Complete;
					} finally {
						result = outerResult;
						CurrentQuery = outerQuery;
						UnsupportedElements = outerElements;
						UnsupportedOperations = outerOperations;
						tips = outerTips;
						inCriteria = outerCriteria;
					}
					// A Complete probe gives an InSelect state for IN (SELECT ...), checked first,
					// or else an InList state for a literal list. A probe that is not Complete
					// gives no tip.
					if (probeComplete) {
						if (whereCriteria is SqlConditionInSelect) {
							return new QuantifierState(QuantifierState.KeyColumnKinds.InSelect);
						}
						if (isInList) {
							return new QuantifierState(QuantifierState.KeyColumnKinds.InList);
						}
					}
				}
			} catch (Exception e) {
				// Any exception inside, including one from the probe, is rethrown wrapped in
				// TimeParseException.
				throw new TimeParseException(e);
			}
			return null;
		}
		
		protected internal virtual bool IsHavingSupported(SqlConditionNode havingCriteria) {
			// A missing HAVING counts as supported; otherwise the having flag and then the
			// condition tree must both pass.
			if (havingCriteria != null) {
				if (!(this.HavingSupported)) {
					return false;
				}
				return IsConditionSupported(havingCriteria);
			}
			return true;
		}

		protected internal virtual bool IsOrderSupported(SqlOrderSpec spec)
		{
			return this.OrderBySupported;
		}

		protected internal virtual bool IsGroupingSupported(SqlExpression expr)
		{
			return this.GroupBySupported;
		}

		protected internal virtual bool IsLimitSupported(SqlExpression limitExpr)
		{
			return this.LimitSupported;
		}

		protected internal virtual bool IsOffsetSupported(SqlExpression offsetExpr) {
			return this.OffsetSupported;
		}

		protected internal virtual bool IsUnionSupported(SqlSelectUnionStatement statement)
		{
			return UnionSupported;
		}
		
		/// <summary>
		/// Check if the flag is set.
		/// </summary>
		protected internal virtual bool SupportsCapability(String flagName)
		{
			// Feature flags come only from a ProviderConnection; any other connection, or none,
			// reads every capability as off.
			return (Connection is ProviderConnection) ? ((ProviderConnection) Connection).IsFeatureEnabled(flagName) : false;
		}

		/// <summary>
		/// Overrideable search for specific constraints to test against.
		/// </summary>
		protected internal virtual String[] GetCapabilityNames()
		{
			return ProviderSettings.GetComparisonOperators();
		}

		protected internal void RecordUnsupported(Object obj, OperationRank rank) {
			ItemList2<Object> unsupportedList;
			// A rank seen for the first time gets a new list. Only a non-null obj is added, both
			// to that list and to the flat element list, so a null obj adds no element.
			if (!UnsupportedOperations.ContainsKey(rank)) {
				unsupportedList = new ItemList2<Object>();
				UnsupportedOperations.x(rank, unsupportedList);
			} else {
				unsupportedList = UnsupportedOperations.J(rank);
			}
			if (obj!=null) {
				unsupportedList.Add(obj);
				RecordUnsupportedElement(obj);
			}
		}
		
		/// <summary>
		/// The unsupported element list
		/// </summary>
		protected ItemList2<Object> UnsupportedElements = null;
		
		/// <summary>
		/// Add to the unsupported element list
		/// </summary>
		protected internal void RecordUnsupportedElement(Object o) {
			// Created lazily, so it stays null for a query with nothing unsupported; duplicates
			// are kept.
			if (UnsupportedElements == null) {
				UnsupportedElements = new ItemList2<Object>();
			}
			UnsupportedElements.Add(o);
		}

		/// <summary>
		/// The execution tips
		/// </summary>
		private KeyValueMap<Object, Object> tips = null;
		
		/// <summary>
		/// Add an execution tip
		/// </summary>
		protected internal void AddExecutionTip(Object o, Object tip) {
			// Created lazily; it stays null when no tip is made, and the result then receives that
			// null.
			if (tips == null) {
				tips = new KeyValueMap<Object, Object>();
			}
			tips.x(o, tip);
		}
		
		private void SetCapabilities() {
			// case 1 Aggregate functions

			bool agg = SupportsCapability("aggs");
			// The general "aggs" flag enables every aggregate except COUNT_DISTINCT, which needs
			// its own flag.
			CountSupported = agg || SupportsCapability("count");
			AvgSupported = agg || SupportsCapability("avg");
			MaxSupported = agg || SupportsCapability("max");
			MinSupported = agg || SupportsCapability("min");
			SumSupported = agg || SupportsCapability("sum");

			// 7 Statistical aggregations (standard deviation, variance, and so on)

			CountDistinctSupported = SupportsCapability("countdistinct");
			StdevSupported = agg || SupportsCapability("stdev");
			StdevpSupported = agg || SupportsCapability("stdevp");
			VarSupported = agg || SupportsCapability("var");
			VarpSupported = agg || SupportsCapability("varp");

			// joins
			bool join = SupportsCapability("joins");
			// "joins" enables every join type, while "outerjoins" enables left and right joins but
			// not full joins.
			bool oj = SupportsCapability("outerjoins");
			LeftJoinSupported = (join || oj || SupportsCapability("leftjoins"));
			RightJoinSupported = (join || oj || SupportsCapability("rightjoins"));
			FullJoinSupported = (join || SupportsCapability("fulljoins"));
			InnerJoinSupported = (join || SupportsCapability("innerjoins"));
			CrossJoinSupported = (join || SupportsCapability("crossjoins"));
			NaturalJoinSupported = (join || SupportsCapability("natualjoins"));
			CommaJoinSupported = (join || SupportsCapability("commajoins"));

			// subqueries
			SubQuerySupported = SupportsCapability("subqueries");
			UnionSupported = SupportsCapability("union");

			HavingSupported = SupportsCapability("having");
			OrderBySupported = SupportsCapability("orderby");
			GroupBySupported = SupportsCapability("groupby");

			LimitSupported = SupportsCapability("limit");
			OffsetSupported = SupportsCapability("offset");

			NestedTablesSupported = SupportsCapability("nestedtables");


			// The criteria level defaults to PartialCapability, which grades every WHERE clause
			// Partial unless the option says otherwise. Non-provider connections read the same
			// option key through AppConfig.
			if (Connection is ProviderConnection) {
				CriteriaCapability = ((ProviderConnection)Connection).GetStringOption(DbOptions.SQLCapabilityCriteria, SqlQueryEvaluator2.PartialCapability);
			} else {
				CriteriaCapability = AppConfig.l.GetConfigAsString(DbOptions.SQLCapabilityCriteria, SqlQueryEvaluator2.PartialCapability);
			}
		}
		
		protected internal virtual void OnStatementEvaluated(SqlQueryStatement statement)
		{

		}

		protected internal bool IsCriterionPushable(SqlCriteria criteria) {
			bool result = true;
			// A criterion counts as pushable unless it, or its right-hand side, is found by
			// reference among the recorded unsupported elements, looking inside AND/OR and NOT
			// elements.
			if (UnsupportedElements!=null) {
				using (var elem = UnsupportedElements.i()) {
					while (elem.MoveNext()) {
						Object next = elem.Current;
						if (checkForNonSelective(next, criteria)) {
							result = false;
							break;
						}
					}
				}
			}
			return result;
		}
		
		private bool checkForNonSelective(Object next, SqlCriteria criteria) {
			
			if (next is SqlCondition) {
				return checkForNonSelective(((SqlCondition)next).GetLeft(), criteria) 
					|| checkForNonSelective(((SqlCondition)next).GetRight(), criteria);
			} 

			if (next is SqlConditionNot) {
				return checkForNonSelective(((SqlConditionNot)next).GetCondition(), criteria);
			} 
			
			// This is a reference comparison, so an equal but separate expression object does not
			// match.
			if (criteria == next || criteria.GetRight() == next) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds a probe SELECT of the column from the table, with WHERE column = literal. The
		/// literal depends on the column's data type code: code 16 gives the string "X", codes
		/// TypeNames.b accepts give the number 1, and code 9 gives the string from StringUtil.S().
		/// Any other code returns null, so no probe runs.
		/// </summary>
		private static SqlSelectStatement BuildCriteriaChecker(SqlTable table, ColumnInfo param) {
			SqlCollection<SqlColumn> v = new SqlCollection<SqlColumn>();
			SqlGeneralColumn keyColumn = new SqlGeneralColumn(table, param.GetColumnName());
			v.Add(keyColumn);
			SqlValueExpression one;
			int dataType = param.GetDataType();
			if (dataType == 16) {
				one = new SqlValueExpression(SqlValueType.STRING, "X");
			} else if (TypeNames.b(dataType)) {
				one = new SqlValueExpression(SqlValueType.NUMBER, "1");
			} else if (dataType == 9) {
				one = new SqlValueExpression(SqlValueType.STRING, StringUtil.S());
			} else {
				return null;
			}
			SqlCriteria nullCrit = new SqlCriteria(keyColumn, ComparisonType.EQUAL, one);
			SqlSelectStatement outSelect = new SqlSelectStatement(v, null, nullCrit, null, null, false, table, null, false, null, null, false, null);
			return outSelect;
		}
}
}
