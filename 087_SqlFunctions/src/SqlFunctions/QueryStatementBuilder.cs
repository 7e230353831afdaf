namespace SqlFunctions
{
	/// <summary>
	/// Build a safe part by removing a set of conditions
	/// </summary>
	internal abstract class QueryStatementBuilder
	{
		/// <summary>
		/// Execution plan
		/// </summary>
		private QueryPlan plan;
		
		/// <summary>
		/// Safe query
		/// </summary>
		private EvdeFen.Sql.SqlQueryStatement query;
		
		/// <summary>
		/// Build SQL query
		/// </summary>
		/// <param name="info">Plan information</param>
		/// <returns>SQL query</returns>
		protected abstract EvdeFen.Sql.SqlQueryStatement BuildQuery(QueryPlan info);
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="executionPlan">Execution plan</param>
		public QueryStatementBuilder(QueryPlan executionPlan)
		{
			plan = executionPlan;
		}
		
		/// <summary>
		/// Get safe SQL query
		/// </summary>
		/// <returns>SQL query</returns>
		public EvdeFen.Sql.SqlQueryStatement GetQuery2()
		{
			// The query is built lazily once, then cached.
			if (query == null)
			{
				query = Build();
			}
			return query;
		}
		
		/// <summary>
		/// Build safe part
		/// </summary>
		/// <returns>SQL query</returns>
		private EvdeFen.Sql.SqlQueryStatement Build()
		{
			return BuildQuery(plan);
		}
		
		/// <summary>
		/// Whether this builder is enabled; true by default
		/// </summary>
		/// <returns>True if enabled</returns>
		public virtual bool IsEnabled()
		{
			return true;
		}

		/// <summary>
		/// Build second stage query for specified execution plan
		/// </summary>
		/// <param name="executionPlan">Execution plan</param>
		/// <returns>Query</returns>
		public static QueryStatementBuilder CreateFor(QueryPlan executionPlan)
		{
			// Each lowest unsupported rank maps to its own second-stage strategy; ranks with no
			// case use RewriterBase.
			switch (executionPlan.GetRank())
			{
				case EvdeFen.Sql.OperationRank.Where:
					return new RewriterLayer(executionPlan);
				case EvdeFen.Sql.OperationRank.Join:
					return new JoinRemover(executionPlan);
				case EvdeFen.Sql.OperationRank.Grouping:
					return new GroupingRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.Having:
					return new HavingRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.OrderBy:
					return new SubqueryOrderRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.Offset:
					return new OffsetLimitMergeRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.Limit:
					return new LimitWrapRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.SubSelect:
					return new DisabledRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.Union:
					return new FallbackRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.SelectListItem:
					return new SafeFallbackRewriter(executionPlan);
				case EvdeFen.Sql.OperationRank.Full:
					return new NeverRewriter(executionPlan);
				default:
					return new RewriterBase(executionPlan);
			}
		}
		
		/// <summary>
		/// Generate a unique name from a prefix
		/// </summary>
		/// <param name="prefix">Name</param>
		/// <returns>Generated name</returns>
		public static string NextUniqueName(string prefix)
		{
			// The static counter is shared by all instances and is not synchronised. The first
			// name gets the suffix 1000, for example "t1000".
			return prefix + nameCounter++;
		}
		
		/// <summary>
		/// Running counter for the name generator
		/// </summary>
		private static int nameCounter = 1000;
	}
}
