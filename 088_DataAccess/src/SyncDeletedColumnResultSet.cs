using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// This is an implementation class of ResultSet that supports the RecordDeleted attribute.
	/// </summary>
	internal class SyncDeletedColumnResultSet : IResultSet
	{
		/// <summary>
		/// Target ResultSet object.
		/// </summary>
		private IResultSet resultSet;
		
		/// <summary>
		/// RecordDeleted attribute information.
		/// </summary>
		private ColumnInfo[] columnInfo;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="resultSet">Target ResultSet object.</param>
		public SyncDeletedColumnResultSet(IResultSet resultSet)
		{
			this.resultSet = resultSet;
		}
		
		/// <summary>
		/// Moves the pointer to the previous of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Previous()
		{
			return resultSet.Previous();
		}

		/// <summary>
		/// Moves the pointer to the next of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Next()
		{
			return resultSet.Next();
		}

		/// <summary>
		/// Moves the pointer to the specified position.
		/// </summary>
		/// <param name="record">Target row number.</param>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Absolute(int record)
		{
			return resultSet.Absolute(record);
		}

		/// <summary>
		/// Closes the ResultSet.
		/// </summary>
		public void Close()
		{
			resultSet.Close();
			columnInfo = null;
		}
		
		/// <summary>
		/// Retrieves all metadeta informations which the ResultSet has.
		/// </summary>
		/// <returns>All metadeta informations.</returns>
		public ColumnInfo[] GetMetadata()
		{
			if (columnInfo == null) {
				ColumnInfo[] li = resultSet.GetMetadata();
				int ol = li.Length;	// Number of original columns
				// One extra column is appended after the source columns, at ordinal ol.
				ColumnInfo[] newColumn = new ColumnInfo[ol + 1];	// Column acquired this time
				// Existing value
				for (int i = 0; i < ol; i++) {
					newColumn[i] = li[i];
				}
				
				// Added Column
				MetaInfo deletedColumn = new MetaInfo(ol, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, false, false, false, null, null, null);
				newColumn[ol] = deletedColumn;
				
				columnInfo = newColumn;
			}
			return columnInfo;
		}
		
		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal)
		{
			// The ordinal equal to the source column count is the appended column, so it is
			// answered here and never passed down.
			if (ordinal == resultSet.GetColumnCount()) {
				return false;
			} else {
				return resultSet.GetValue(ordinal);
			}
		}
		
		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <param name="type">The type of the value acquired.
		/// <see cref="EvdeFen.Sql.SqlType"/> for the type information.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal, int type)
		{
			if (ordinal == resultSet.GetColumnCount()) {
				return false;
			} else {
				return resultSet.GetValue(ordinal, type);
			}
		}

		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount()
		{
			return resultSet.GetColumnCount() + 1;
		}

		/// <summary>
		/// Retrieves the total number of rows affected by an INSERT,UPDATE,DELETE or DDL query.
		/// </summary>
		/// <returns>The total number of rows affected; -1 if the query is a SELECT query.</returns>
		public int GetRowsAffected()
		{
			return resultSet.GetRowsAffected();
		}

		/// <summary>
		/// Add a watcher for a next-page search
		/// </summary>
		/// <param name="watcher">an INextPageWatcher</param>
		public void AddNextPageWatcher(INextPageWatcher watcher) {
			resultSet.AddNextPageWatcher(watcher);
		}
	}
}
