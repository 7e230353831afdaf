using EvdeFen.Sql;
using System;
namespace DataAccess
{
	/// <summary>
	/// This is the default evaluation algorithm.
	/// It will evaluate a driver's capabilities to determine if it can handle the request.
	/// </summary>
	internal class SqlQueryEvaluator : IQueryEvaluation
	{
		/// <summary>
		/// Indicator that means the driver supports every feature needed by the query.
		/// </summary>
		public static string FullLevel = "Full";
		/// <summary>
		/// Indicator that means the driver requires its base SQL Data Type Provider to
		/// finish some operations (FROM table list) or support advanced selection criteria.
		/// </summary>
		public static string PartialLevel = "Partial";
		
		/// <summary>
		/// Indicator that formulas inside selection criteria must resolve as source functions, and
		/// that their parameters must themselves be supported.
		/// </summary>
		public static string NoFormulaLevel = "NoFormula";
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowCount;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowAvg;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowMax;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowMin;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowSum;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowCountDistinct;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowStdev;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowStdevp;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowVar;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowVarp;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowLeftJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowRightJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowFullJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowInnerJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowCrossJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowNaturalJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowCommaJoins;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowSubqueries;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowHaving;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowOrderBy;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowGroupBy;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowLimit;
		/// <summary>
		/// Indicator that a specific feature is required for this query and that the driver has it enabled.
		/// </summary>
		protected bool allowOffset;
		/// <summary>
		/// Indicator of which criteria capabilities are set.
		/// </summary>
		protected string criteriaLevel;
		/// <summary>
		/// Reference to the connection that will be used. This is required so that the connection's
		/// IsFeatureEnabled method can be called.
		/// </summary>
		protected IDataConnection connection;
		/// <summary>
		/// Reference to the query that is being used. 
		/// </summary>
		protected SQLQuery currentQuery;

		/// <summary>
		/// Shared result for the statement currently being evaluated. Recursive calls for unions
		/// update this same object.
		/// </summary>
		private QueryEvaluationResult resultInfo;

		/// <summary>
		/// Stays null until something is deferred. It is reset for each query.
		/// </summary>
		private ItemList2<object> invalidObjects;

		private KeyValueMap<object, object> executionTips;

		/// <summary>
		/// Determines if the next query can be executed by the driver by analyzing the
		/// request and the set capabilities.
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public virtual IQueryEvaluationResult CanExecute(SQLQuery query) 
		{ 
			// Evaluation stores per-call state in fields (currentQuery, resultInfo,
			// invalidObjects), so concurrent calls on one instance must not overlap.
			lock (this) 
			{ 
				IQueryEvaluationResult res;
				if (this.connection is ProviderConnection) 
				{
					ProviderConnection nconn = (ProviderConnection)this.connection;
					// For provider connections, the columns returned by GetApiCallColumns are
					// removed before evaluation, so they never count against the capabilities.
					res = this.executeSqlQuery(ProviderHelpers.RemoveKnownColumns(query, nconn.GetApiCallColumns()));
				}
				else 
				{
					res = this.executeSqlQuery(query);
				}
				return res;
			}
		}
		
		/// <summary>
		/// Determines if the CUD operation can be executed by the driver.
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query) {
			// CUD operations are always reported as None by this evaluator.
			return new QueryEvaluationResult(ResultInfo.None);
		}

		/// <summary>
		/// Sets the connection to the connection object that will be used to execute the statement.
		/// </summary>
		public virtual void SetConnection(IDataConnection conn) 
		{ 
			this.connection = conn;
			// Capabilities are read once, when the connection is set. If the connection's features
			// change later, SetConnection must be called again for the change to take effect.
			this.resetCapabilities();
		}
		/// <summary>
		/// Returns the connection that has been set.
		/// </summary>
		public IDataConnection GetConnection() 
		{ 
			return this.connection; 
		}
		
		/// <summary>
		/// Actual place where query statement is evaluated. Each part represented in the query
		/// is checked agains the corresponding capability setting.
		/// </summary>
		/// <param name="stmt"></param>
		/// <returns></returns>
		protected internal virtual IQueryEvaluationResult  CanEvaluateStatement(SqlQueryStatement stmt) 
		{
			if (stmt is SqlSelectUnionStatement) 
			{
				// A union starts from None, and both sides are evaluated into the same shared
				// resultInfo. The union's own columns, tables and clauses are then checked as
				// well.
				resultInfo.UpdateResultInfo(ResultInfo.None);
				SqlSelectUnionStatement union_ = (SqlSelectUnionStatement) stmt;
				// The return values are ignored because each branch updates the shared resultInfo
				// directly.
				CanEvaluateStatement(union_.GetLeft());
				CanEvaluateStatement(union_.GetRight());
			}
			else if (stmt is SqlSelectIntoStatement) 
			{
				// SELECT INTO lowers the result to None before the remaining parts are checked.
				resultInfo.UpdateResultInfo(ResultInfo.None);
			}
			SqlCollection<SqlColumn> columns = stmt.GetColumns();
			for (int i = 0; i < columns.Size(); i++) 
			{
				SqlColumn itm = (SqlColumn)columns.Get(i);
				if (!CanEvaluateColumn(itm)) 
				{
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			if (stmt is SqlSelectStatement) 
			{
				SqlSelectStatement sstmt = (SqlSelectStatement)stmt;
				SqlCollection<SqlTable> tables = sstmt.GetTables();
				for (int i = 0; i < tables.Size(); i++) 
				{
					SqlTable itm = (SqlTable)tables.Get(i);
					if (!CanEvaluateTable(itm)) 
					{
						resultInfo.UpdateResultInfo(ResultInfo.Partial);
					}
				}
			}
			else 
			{
				if (!CanEvaluateTable(stmt.GetTable())) 
				{
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			
			SqlCollection<SqlJoin> joins = stmt.GetJoins();
			if (joins != null) 
			{
				for (int i = 0, n =  (int) joins.Size(); i < n; i++) 
				{
					SqlJoin itm = (SqlJoin)joins.Get(i);
					if (!CanEvaluateJoin(itm)) 
					{
						resultInfo.UpdateResultInfo(ResultInfo.Partial);
						// One unsupported join is enough to make the result Partial, so the
						// remaining joins are not examined.
						break;
					}
				}
			}
			if (stmt is SqlSelectStatement) 
			{
				SqlCollection<SqlTable> tbls = ((SqlSelectStatement)stmt).GetTables();
				// A FROM list with more than one table is an implicit comma join, so it needs
				// allowCommaJoins even when no explicit join object exists.
				if (tbls != null && tbls.Size() > 1 && !allowCommaJoins) {
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			if (stmt.GetCriteria() != null) 
			{
				// A "Partial" criteria level marks the result Partial no matter what the criteria
				// hold. CanEvaluateCriteria is still called so that unsupported subquery
				// expressions are recorded through DeferNode and reported as unsupported elements.
				if (System.String.Equals(PartialLevel, criteriaLevel, System.StringComparison.OrdinalIgnoreCase))
				{ 
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
					CanEvaluateCriteria(stmt.GetCriteria()); 
				}
				else if (!CanEvaluateCriteria(stmt.GetCriteria())) 
				{
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			if (stmt.GetGroupBy() != null) 
			{
				SqlCollection<SqlExpression> items = (SqlCollection<SqlExpression>)stmt.GetGroupBy();
				for (int i = 0; i < items.Size(); i++) 
				{
					if (!CanEvaluateGroupBy((SqlExpression)items.Get(i))) 
					{
						resultInfo.UpdateResultInfo(ResultInfo.Partial);
					}
				}
			}
			if (stmt is SqlSelectStatement) 
			{
				SqlConditionNode hstt = ((SqlSelectStatement)stmt).GetHavingClause();
				if (!CanEvaluateHaving(hstt)) 
				{
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			if (stmt.GetOrderBy() != null) 
			{
				SqlCollection<SqlOrderSpec> items = (SqlCollection<SqlOrderSpec>)stmt.GetOrderBy();
				for (int i = 0; i < items.Size(); i++) 
				{
					if (!CanEvaluateOrderSpec((SqlOrderSpec)items.Get(i))) 
					{
						resultInfo.UpdateResultInfo(ResultInfo.Partial);
					}
				}
			}

			if (stmt.GetLimitExpr() != null) 
			{
				if (!CanEvaluateLimit(stmt.GetLimitExpr())) 
				{
					resultInfo.UpdateResultInfo(ResultInfo.Partial);
				}
			}
			if (stmt.GetOffsetExpr() != null) 
			{
				SqlExpression exp = (SqlExpression)stmt.GetOffsetExpr();
				int offsetval = 0;
				if (exp.IsEvaluatable()) 
				{
					SqlValue val = exp.Evaluate();
					// An offset that does not evaluate, or whose value conversion throws, leaves
					// offsetval at 0, so the offset capability is never checked for it. For
					// example, OFFSET 0 is skipped and OFFSET 10 is checked against allowOffset.
					try { offsetval = val.GetValueAsInt(-1); } catch (Exception) {}
				}
				// this is because a result of 0 is just overhead.
				if (offsetval > 0) 
				{
					if (!CanEvaluateOffset(exp)) 
					{
						resultInfo.UpdateResultInfo(ResultInfo.Partial);
					}
				}
			}
			// Unsupported elements are attached only to a Partial result. A Complete result never
			// carries them.
			if (resultInfo.GetResultInfo() == ResultInfo.Partial) 
			{
				resultInfo.SetUnsupportedElements(invalidObjects);
			}
			resultInfo.SetExecutionTips(executionTips);
			return resultInfo;
		}
		/// <summary>
		/// Checks the join type specified.
		/// </summary>
		/// <param name="join"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateJoin(SqlJoin join) 
		{
			switch (join.GetJoinType()) 
			{
				case JoinType.LEFT : return allowLeftJoins;
				case JoinType.RIGHT : return allowRightJoins;
				case JoinType.FULL : return allowFullJoins;
				case JoinType.INNER : return allowInnerJoins;
				case JoinType.CROSS : return allowCrossJoins;
				case JoinType.NATURAL : return allowNaturalJoins;
				case JoinType.COMMA : return allowCommaJoins;
			}
			return false;
		}
		/// <summary>
		/// Checks a column's support.
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateColumn(SqlColumn col) 
		{
			if (col is SqlFormulaColumn) 
			{
				string fn = col.GetColumnName();
				string tn = col.GetTableName();
				if(!allowCount) 
				{
					// COUNT_BIG is governed by the same flag as COUNT.
					if (System.String.Equals("COUNT", fn, System.StringComparison.OrdinalIgnoreCase) || System.String.Equals("COUNT_BIG", fn, System.StringComparison.OrdinalIgnoreCase)) 
					{
						return false;
					}
				}
				if (!allowAvg && System.String.Equals("AVG", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowMax && System.String.Equals("MAX", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowMin && System.String.Equals("MIN", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowSum && System.String.Equals("SUM", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowCountDistinct && System.String.Equals("COUNT_DISTINCT", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowStdev && System.String.Equals("STDEV", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowStdevp && System.String.Equals("STDEVP", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowVar && System.String.Equals("VAR", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				if (!allowVarp && System.String.Equals("VARP", fn, System.StringComparison.OrdinalIgnoreCase)) return false;
				
				// Even when the aggregate flags allow it, a formula must resolve through the
				// connection's function resolver. A failed lookup, a null result, or a
				// FunctionNames result makes the column unsupported.
				if (this.connection != null) 
				{
					IFunctionResolver res = this.connection.GetFunctionResolver(this.currentQuery.GetQuery().GetStatement());
					if (res != null) 
					{
						IFunction func;
						try { func = res.Lookup(col.GetColumnName(), 2, null); } catch (Exception) { func = null; }
						if (func == null || (object)func is FunctionNames) 
						{
							return false;
						}
					}
				}
				
				SqlCollection<SqlExpression> pars = ((SqlFormulaColumn)col).GetParameters();
				// Only parameters that are themselves formulas are checked, recursively. Any other
				// kind of parameter is accepted as it is.
				for (int i = 0; i < pars.Size(); i++) 
				{
					SqlExpression par = (SqlExpression)pars.Get(i);
					if (par is SqlFormulaColumn) 
					{
						if (!CanEvaluateColumn((SqlColumn)par)) 
						{
							return false;
						}
					}
				}
				return true;
			}
			else 
			{
				// A subquery column depends only on the subqueries capability.
				if (col is SqlSubQueryColumn) 
				{
					return allowSubqueries;
				}
				else if (col is SqlGeneralColumn) 
				{
					return true;
				}
				else if (col is SqlConstantColumn) 
				{
					// Constant columns are supported only when the source option
					// SourceResolvesConstantColumns is set. The option defaults to false.
					ProviderConnection nconn = this.connection as ProviderConnection;
					return nconn != null && nconn.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false);
				}
				
			}
			return false;
		}
		/// <summary>
		/// Checks a table's availability.
		/// </summary>
		/// <param name="tbl"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateTable(SqlTable tbl) 
		{
			// A statement without a table, such as one that only selects constants, does not
			// reduce the result.
			if (tbl == null) return true;
			if (tbl.IsNestedQueryTable()) 
			{ 
				return false; 
			}
			else if (tbl.IsFunctionValueTable()) 
			{ 
				return false; 
			}
			else if (tbl.HasCrossApply()) 
			{
				return false;
			}
			// A placeholder "no table" name cannot be sent to the source.
			if (EvdeFen.Sql.SqlUtilities.IsNoTable(tbl.GetName())) 
			{ 
				return false; 
			}
			return true;
		}
		/// <summary>
		/// Checks the criteria's support (nested or formula).
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateCriteria(SqlExpression expr) 
		{
			if (expr is SqlCondition) 
			{
				SqlCondition cnd = (SqlCondition)expr;
				// Both sides are always evaluated, with no short-circuit, so unsupported
				// subqueries on either side are deferred.
				bool left = this.CanEvaluateCriteria(cnd.GetLeft());
				bool right = this.CanEvaluateCriteria(cnd.GetRight());
				if (left && right) return true;
				return false;
			}
			else if (expr is SqlConditionNot) 
			{
				return CanEvaluateCriteria(((SqlConditionNot)expr).GetCondition());
			}
			else if (expr is SqlConditionExists) 
			{
				return this.allowSubqueries;
			}
			else if (expr is SqlConditionInSelect) 
			{
				// An IN (SELECT ...) whose inner query reads from a nested query table is rejected
				// even when subqueries are allowed.
				if (((SqlConditionInSelect)expr).GetRightQuery().GetTable().IsNestedQueryTable()) 
				{
					return false;
				}
				return this.allowSubqueries;
			}
			else if (expr is SqlCriteria) 
			{
				// Operands of a simple criterion are inspected only under the NoFormula level or
				// when subqueries are off. Otherwise the criterion is accepted as it is.
				if (System.String.Equals(NoFormulaLevel, criteriaLevel, System.StringComparison.OrdinalIgnoreCase) || !allowSubqueries)
				{
					SqlCriteria crit = (SqlCriteria)expr;
					bool left = this.CanEvaluateExpression(crit.GetLeft());
					bool right = this.CanEvaluateExpression(crit.GetRight());
					if (left && right) return true;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Checks the criteria's support (nested or formula) for selection criteria expressions.
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateExpression(SqlExpression expr) 
		{
			// Formulas inside criteria are checked only under the NoFormula level. At other levels
			// they pass through this method unchecked.
			if (expr is SqlFormulaColumn && System.String.Equals(NoFormulaLevel, criteriaLevel, System.StringComparison.OrdinalIgnoreCase) )
			{
				SqlFormulaColumn col = (SqlFormulaColumn)expr;
				if (this.connection != null) 
				{
					IFunctionResolver res = this.connection.GetFunctionResolver(this.currentQuery.GetQuery().GetStatement());
					if (res != null) 
					{
						IFunction func = null;
						try { func = res.Lookup(col.GetColumnName(), 2, null); } catch (Exception) { func = null; }
						if (func == null || (object)func is FunctionNames) 
						{
							return false;
						}
					}
				}
				SqlCollection<SqlExpression> pars = ((SqlFormulaColumn)col).GetParameters();
				for (int i = 0; i < pars.Size(); i++) 
				{
					SqlExpression par = (SqlExpression)pars.Get(i);
					if (expr is SqlFormulaColumn) 
					{
						if (!(par is SqlFormulaColumn ? CanEvaluateExpression(par) : CanEvaluateCriteria(par))) 
						{
							return false;
						}
					}
				}
				return true;
			}
			else if (expr is SqlSubQueryExpression) 
			{
				// The subquery is recorded so that it appears among the unsupported elements of a
				// Partial result.
				if (!allowSubqueries) this.DeferNode(expr);
				return allowSubqueries;
			}
			else 
			{ 
				return true; 
			}
		}
		/// <summary>
		/// Checks if the having section block is supported.
		/// </summary>
		/// <param name="cond"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateHaving(SqlConditionNode cond) 
		{
			// A missing HAVING clause needs no capability.
			if (cond != null) 
			{
				if (!allowHaving) return false;
				return this.CanEvaluateCriteria(cond);
			}
			return true;
		}
		/// <summary>
		/// Checks the support of the order fields.
		/// </summary>
		/// <param name="spec"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateOrderSpec(SqlOrderSpec spec) 
		{
			return allowOrderBy;
		}
		/// <summary>
		/// Checks for support of the group by section.
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateGroupBy(SqlExpression expr) 
		{
			return allowGroupBy;
		}
		/// <summary>
		/// Checks for support of the limit functionality.
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateLimit(SqlExpression expr) 
		{
			return allowLimit;
		}
		/// <summary>
		/// Checks for support of the offset functionality.
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		protected internal virtual bool CanEvaluateOffset(SqlExpression expr) 
		{
			return allowOffset;
		}
		/// <summary>
		/// Checks a single capability against the connection's capabilities.
		/// </summary>
		/// <param name="capability"></param>
		/// <returns></returns>
		protected internal virtual bool SupportsCapability(string capability) 
		{
			if (this.connection is ProviderConnection) 
			{
				return ((ProviderConnection)(this.connection)).IsFeatureEnabled(capability);
			}
			// A connection that is not a ProviderConnection reports no capability, so every allow
			// flag ends up false.
			return false;
		}
		/// <summary>
		/// Returns the feature names given by the provider settings.
		/// </summary>
		/// <returns></returns>
		protected internal virtual string[] GetFeatureNames() 
		{
			return ProviderSettings.GetComparisonOperators();
		}
		/// <summary>
		/// Called when recording invalid objects for evaluation.
		/// </summary>
		/// <param name="o"></param>
		protected internal void DeferNode(object o) 
		{
			// The list is created lazily, so a query with nothing deferred leaves it null.
			if (invalidObjects == null) 
			{
				invalidObjects = new ItemList2<object>();
			}
			invalidObjects.Add(o);
		}
		/// <summary>
		/// Resets the evaluation state and evaluates the given query.
		/// </summary>
		private IQueryEvaluationResult executeSqlQuery(SQLQuery query) 
		{
			// Per-call state is reset here. Without this reset, deferred nodes and the result
			// level from a previous query would leak into this one.
			this.currentQuery = query;
			this.resultInfo = new QueryEvaluationResult(ResultInfo.Complete);
			invalidObjects = null;
			// Only command type 1 is analysed. Any other command type is reported Complete without
			// inspection.
			if (query.GetCommandType() == 1) 
			{
				SqlParser q = query.GetQuery();
				if (q.GetStatement() == null) 
				{
					// A query whose parser holds no statement yields None rather than Complete.
					return new QueryEvaluationResult(ResultInfo.None);
				}
				if (q.GetSelect() != null) 
				{
					return CanEvaluateStatement(q.GetSelect());
				}
			}
			return new QueryEvaluationResult(ResultInfo.Complete);
		}
		
		/// <summary>
		/// Reads the capabilities enabled on the connection into the feature indicators.
		/// </summary>
		private void resetCapabilities() 
		{
			// The "aggs" feature enables every aggregate flag except count distinct, which still
			// needs its own "countdistinct" feature.
			bool aggCompliance = this.SupportsCapability("aggs");
			allowCount = aggCompliance || this.SupportsCapability("count");
			allowAvg = aggCompliance || this.SupportsCapability("avg");
			allowMax = aggCompliance || this.SupportsCapability("max");
			allowMin = aggCompliance || this.SupportsCapability("min");
			allowSum = aggCompliance || this.SupportsCapability("sum");
			allowCountDistinct = this.SupportsCapability("countdistinct");
			allowStdev = aggCompliance || this.SupportsCapability("stdev");
			allowStdevp = aggCompliance || this.SupportsCapability("stdevp");
			allowVar = aggCompliance || this.SupportsCapability("var");
			allowVarp = aggCompliance || this.SupportsCapability("varp");
			bool joinsCompliance = this.SupportsCapability("joins");
			// "outerjoins" covers left and right joins only. Full joins need "joins" or
			// "fulljoins".
			bool outerjoinsCompliance = this.SupportsCapability("outerjoins");
			allowLeftJoins = (joinsCompliance || outerjoinsCompliance || this.SupportsCapability("leftjoins"));
			allowRightJoins = (joinsCompliance || outerjoinsCompliance || this.SupportsCapability("rightjoins"));
			allowFullJoins = (joinsCompliance || this.SupportsCapability("fulljoins"));
			allowInnerJoins = (joinsCompliance || this.SupportsCapability("innerjoins"));
			allowCrossJoins = (joinsCompliance || this.SupportsCapability("crossjoins"));
			allowNaturalJoins = (joinsCompliance || this.SupportsCapability("natualjoins"));
			allowCommaJoins = (joinsCompliance || this.SupportsCapability("commajoins"));
			allowSubqueries = (this.SupportsCapability("subqueries"));
			allowHaving = (this.SupportsCapability("having"));
			allowOrderBy = (this.SupportsCapability("orderby"));
			allowGroupBy = (this.SupportsCapability("groupby"));
			allowLimit = (this.SupportsCapability("limit"));
			allowOffset = (this.SupportsCapability("offset"));
			if (this.connection is ProviderConnection) 
			{
				// When the option is unset, the criteria level defaults to Partial, which makes
				// any query with criteria Partial.
				criteriaLevel = ((ProviderConnection)this.connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialLevel);
			}
			else 
			{
				criteriaLevel = AppConfig.l.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialLevel);
			}
		}
	}
}
