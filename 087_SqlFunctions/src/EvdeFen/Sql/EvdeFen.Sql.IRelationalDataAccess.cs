namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface provides support for proxy mode access to a workend server.
	/// The api is mimicing a generic relational database access.
	/// 
	/// This is an extended feature of DP.
	/// </summary>
	public interface IRelationalDataAccess
	{
		/// <summary>
		/// get a list of catalogs.
		/// </summary>
		/// <param name="catalogName">a pattern for potential catalogs</param>
		/// <returns>list of catalogs</returns>
		IResultSet GetRelationalCatalogs(string catalogName);
		/// <summary>
		/// get a list of users.
		/// </summary>
		/// <param name="userName">a pattern for potential users</param>
		/// <returns>list of users</returns>
        IResultSet GetRelationalUsers(string userName);
        /// <summary>
		/// switch to a different catalog.
        /// </summary>
        /// <param name="catalogName">the target catalog</param>
        void ChangeCatalog(string catalogName);
	}
}
