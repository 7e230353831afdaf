using System;
using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// A ResultSet is the object that represents the in memory result of a query
	/// as represented in the CData Sql engine.  It presents an API that is shared for
	/// for all CData products.
	/// </summary>
    public interface IResultSet
    {
		/// <summary>
		/// moves to the previous row in the result set.
		/// This does not exist in the version of the CData API, but is included for legacy
		/// purposes.  Neither ADO.NET Nor JDBC provide a method to query the results in this
		/// manner.  Please change the look to occur backwards.
		/// </summary>
		/// <returns>true if the previous row existed</returns>
		/// <exception cref="Exception">operation failed</exception>
        bool Previous();
		/// <summary>
		/// moves to the next row in the result set.
		/// </summary>
		/// <returns>true if the next row existed</returns>
		/// <exception cref="Exception">operation failed</exception>
        bool Next();
		/// <summary>
		/// moves to an exact row index within the result set.
		/// </summary>
		/// <returns>true if the row specified was between first and last row</returns>
		/// <param name="row">the index of the row within the result set</param>
		/// <exception cref="Exception">operation failed</exception>
        bool Absolute(int row);
		/// <summary>
		/// allows the resource to cleanup potentially expensive resources held by the
		/// ResultSet.
		/// </summary>
		/// <exception cref="Exception">operation failed</exception>
        void Close();
		/// <summary>
		/// gets the column metadata for the columns included in this ResultSet
		/// </summary>
		/// <returns>list of column value and other information.</returns>
        ColumnInfo[] GetMetadata();
		/// <summary>
		/// gets the value of a column given by the zero based column index
		/// </summary>
		/// <returns>column value</returns>
		/// <param name="colIndex">column index</param>
		/// <exception cref="Exception">operation failed</exception>
        object GetValue(int colIndex);
        /// <summary>
		/// gets the value of a column given by the zero based column index
		/// and data type.
		/// </summary>
		/// <returns>column value</returns>
		/// <param name="colIndex">column index</param>
        /// <param name="dataType">data type</param>
		/// <exception cref="Exception">operation failed</exception>
        object GetValue(int colIndex, int dataType);
		/// <summary>
		/// gets the total number of columns in the result set.
		/// </summary>
		/// <returns>total number of columns</returns>
        int GetColumnCount();
		/// <summary>
		/// gets the rows affected by INSERT, UPDATE, DELETE queries that are executed.
		/// </summary>
		/// <returns>total rows affected by the operation</returns>
		int GetRowsAffected();
		/// <summary>
		/// adds a paging mode provider to the result set.
		/// </summary>
		/// <param name="watcher">watcher</param>
        void AddNextPageWatcher(INextPageWatcher watcher);
	}
}
