namespace EvdeFen.Sql
{
	/// <summary>
	/// Only the expression is passed in, with no row or result set, so column references have no
	/// values to draw on.
	/// </summary>
	public interface ISqlExprEvaluator
	{
		/// <summary>
		/// Evaluates a constant expression and returns the result.
		/// </summary>
		/// <param name="expr">The expression to evaluate.</param>
		/// <returns>The result expected.</returns>
		SqlValue Evaluate(SqlExpression expr);
	}
}
