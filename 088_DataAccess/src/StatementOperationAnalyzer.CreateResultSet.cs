namespace DataAccess
{
	internal partial class StatementOperationAnalyzer
	{
		// DataAccess.cs's ExecuteSlice: CreateResultSet (the first aggregate rewriter that builds runs the sliced query)
		public EvdeFen.Sql.IResultSet x(FormulaQuery query, int limit, EvaluationContext context, IConnectionHost connectionHost) { return CreateResultSet(query, limit, context, connectionHost); }
	}
}
