namespace EvdeFen.Sql
{
	/// <summary>
	/// A result set an following result sets such as those that result from a stored procedure
	/// call.  The client should call the NextResult() method to move to the subsequent result
	/// set.  When NextResult returns false, there are no more result sets to cycle to.
	/// </summary>
	public interface IMultipleResultSet
	{
		/// <summary>
		/// moves to the next result set returned by this query, those being the next table in the list.
		/// </summary>
		/// <returns>whether the result set was moved, false if no following result set exists.</returns>
		bool NextResult();
		/// <summary>
		/// indicates whether or not this resulset is the result of a SP execution
		/// </summary>
		/// <returns>whether it is a result of executing a SP</returns>
		bool IsSPResult();
	}
}
