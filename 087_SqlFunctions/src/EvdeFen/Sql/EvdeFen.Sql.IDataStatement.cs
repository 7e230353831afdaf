namespace EvdeFen.Sql
{
	/// <summary>
	/// The IDataStatement interface provides all methods necessary to encapsulate a prepared query.  It is the context used by clients
	/// to manage a query statement prior to processing.
	/// </summary>
	public interface IDataStatement
	{
		/// <summary>
		/// Retrieves the IDataConnection that is associated with this IDataStatement.
		/// </summary>
		/// <returns>The IDataConnection context in which this IDataStatement was obtained in.</returns>
		IDataConnection GetConnection();
		/// <summary>
		/// Gets the id of this statement.
		/// </summary>
		string GetUserStatementId();
		/// <summary>
		/// Gets the timeout for this statement.
		/// </summary>
		int GetTimeout();
		/// <summary>
		/// Sets the timeout for this statement.
		/// </summary>
		void SetTimeout(int timeout);
		/// <summary>
		/// Gets whether this statement should attempt to passthrough the query to the underlying connection
		/// </summary>
		bool GetQueryPassThrough();
		/// <summary>
		/// Sets  whether this statement should attempt to passthrough the query to the underlying connection
		/// </summary>
		void SetQueryPassThrough(bool passThrough);
		/// <summary>
		/// Gets the SQLQuery associated with this statement
		/// </summary>
		SQLQuery GetQuery();
		/// <summary>
		/// Sets the SQLQuery associated with this statement
		/// </summary>
		void SetQuery(SQLQuery query);
		/// <summary>
		/// Gets the QueryParameters associated with this statement
		/// </summary>
		QueryParameterCollection GetQueryParameters();
		/// <summary>
		/// Sets the QueryParameters associated with this statement
		/// </summary>
		void SetQueryParameters(QueryParameterCollection parameters);
		/// <summary>
		/// Closes this statement.
		/// </summary>
		void Close();
		/// <summary>
		/// Sets whether statement execution should be untethered from incoming request thread.
		/// </summary>
		void SetDisableThreading(bool disableThreading);
		/// <summary>
		/// Gets whether statement execution should be untethered from incoming request thread.
		/// </summary>
		bool GetDisableThreading();
	}
}
