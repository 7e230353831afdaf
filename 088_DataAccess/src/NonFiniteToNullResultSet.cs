using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Class that processes the conversion of NaN and Infinity.
	/// </summary>
	internal sealed class NonFiniteToNullResultSet : IResultSet
	{
		/// <summary>
		/// Target ResultSet object.
		/// </summary>
		private IResultSet resultSet;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="resultSet">Target ResultSet object.</param>
		public NonFiniteToNullResultSet(IResultSet resultSet)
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
		}

		/// <summary>
		/// Retrieves all metadeta informations which the ResultSet has.
		/// </summary>
		/// <returns>All metadeta informations.</returns>
		public ColumnInfo[] GetMetadata()
		{
			return resultSet.GetMetadata();
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal)
		{
			object value = resultSet.GetValue(ordinal);
			return NormalizeValue(value);
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <param name="type">The type of the value acquired.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal, int type)
		{
			object value = resultSet.GetValue(ordinal, type);
			return NormalizeValue(value);
		}

		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount()
		{
			return resultSet.GetColumnCount();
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
		
		#region Private Methods
		
		/// <summary>
		/// Value conversion.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>Converted value.</returns>
		private object NormalizeValue(object value)
		{
			// A boxed double matches double?, so plain double values are caught as well.
			if (value is double?) {
				double d = (double)(double?)value;
				// NaN and both infinities become null; finite values, including zero, pass through
				// unchanged.
				if (double.IsInfinity(d) || double.IsNaN(d)) {
					return null;
				}
			} else if (value is float?) {
				float f = (float)(float?)value;
				if (float.IsInfinity(f) || float.IsNaN(f)) {
					return null;
				}
			}
			return value;
		}
		#endregion
	}
}
