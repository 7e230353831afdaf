using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface defines methods for various evaluation results for given queries
	/// </summary>
	public interface IQueryEvaluationResult
	{
		/// <summary>
		/// Result info will tell to what extent the evaluation result is supported
		/// </summary>
		/// <returns>result info</returns>
        ResultInfo GetResultInfo();
		/// <summary>
		/// Get the executable query for the underlying query whose capability has been evaluated
		/// </summary>
		/// <returns>executable query</returns>
		SQLQuery GetExecutableQuery();
		/// <summary>
		/// Get the unsupported elements for this query
		/// </summary>
		/// <returns>unsupported elements for this query</returns>
		ItemList<object> GetUnsupportedElements();
		/// <summary>
		/// Get list of unsupported operations grouped by rank
		/// </summary>
		TypedHashtable<OperationRank, ItemList<object>> GetUnsupportedOperations();
		/// <summary>
		/// Get tips about how to resolve unsupported operations
		/// </summary>
		TypedHashtable<object, object> GetExecutionTips();        
    }
}
