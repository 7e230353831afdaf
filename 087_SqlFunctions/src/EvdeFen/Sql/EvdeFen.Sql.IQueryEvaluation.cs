using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface defines methods for evaluating a query's capability
	/// </summary>
	public interface IQueryEvaluation
	{
		/// <summary>
		/// Evaluate the SQL query and return its evaluation based on the target's limitations
		/// </summary>
		/// <returns>evaluation result of the SQL query</returns>
		IQueryEvaluationResult CanExecute( SQLQuery query );
		/// <summary>
		/// Returns the same result type as CanExecute, so callers read the support level and the
		/// executable query the same way. Evaluation is against the limitations of the connection
		/// set through SetConnection.
		/// </summary>
		IQueryEvaluationResult CanExecuteCUD( SQLQuery query );
		/// <summary>
		/// Assign an IDataConnection object to use to target a specific API
		/// </summary>
		/// <param name="connection">IDataConnection object</param>
		void SetConnection(IDataConnection connection);
		/// <summary>
		/// Obtain an IDataConnection object
		/// </summary>
		/// <returns>current IDataConnection object</returns>
		IDataConnection GetConnection();
	}
}
