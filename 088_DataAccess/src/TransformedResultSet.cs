using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// ResultSet class that returns the column names converted by the transform events.
	/// </summary>
	internal sealed class TransformedResultSet : IResultSet
	{
		/// <summary>
		/// The parsed SQL statement.
		/// </summary>
		private SqlParser query;
		
		/// <summary>
		/// The conversion definitions for the column name.
		/// </summary>
		private ITransformEvents transformEvents;
		
		/// <summary>
		/// Target ResultSet object.
		/// </summary>
		private IResultSet resultSet;

		/// <summary>
		/// Converted column information.
		/// </summary>
		private ColumnInfo[] columns;

		/// <summary>
		/// The TransformEventArgs instance.
		/// </summary>
		private TransformEventArgs eventArgs;

		/// <summary>
		/// The correspondence table of the converted column index and the original column index.
		/// </summary>
		private int[] ordinalMap;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sqlEvents">The class which implements the ITransformEvents class.</param>
		/// <param name="query">Parsing result of SQL statement.</param>
		/// <param name="resultSet">Target ResultSet object.</param>
		public TransformedResultSet(ITransformEvents sqlEvents, SqlParser query, IResultSet resultSet)
		{
			// The metadata is read once here, so ordinalMap is first sized to the source column
			// count; GetMetadata resizes it to the transformed column count when a transform
			// returns columns.
			this.query = query;
			transformEvents = sqlEvents;
			this.resultSet = resultSet;
			// eventArgs keeps the source columns; GetMetadata later fills TransformedColumns on
			// this same instance.
			eventArgs = new TransformEventArgs(this.query, this.resultSet.GetMetadata());
			ordinalMap = new int[eventArgs.Columns.Length];
		}
		
		/// <summary>
		/// Moves the pointer to the previous of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public bool Previous()
		{
			return false;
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
			return false;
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
			// Runs the transform only once; GetValue relies on ordinalMap, which is filled only
			// here, so GetMetadata must be called before any value is read.
			if (columns == null) {
				transformEvents.FireTransformSchema(eventArgs);
				// No transform result means an identity mapping, where column i reads source
				// column i.
				if (eventArgs.TransformedColumns == null) {
					columns = resultSet.GetMetadata();
					for (int ii=0; ii < eventArgs.Columns.Length; ii++) {
						ordinalMap[ii] = ii;
					}
				}
				else {
					columns = eventArgs.TransformedColumns;
					ordinalMap = new int[eventArgs.TransformedColumns.Length];
					// Each output column is matched back to a source column by case-insensitive
					// name; an output name with no match keeps the default entry 0 and reads the
					// first source column.
					for (int i = 0; i < eventArgs.TransformedColumns.Length; i++) {
						string columnName = eventArgs.TransformedColumns[i].GetColumnName();
						// The first match wins, so duplicate source names all map to the earliest
						// one.
						for (int j = 0, n = eventArgs.Columns.Length; j < n; j++) {
							if (StringUtil.Iq(columnName, eventArgs.Columns[j].GetColumnName())) {
								ordinalMap[i] = j;
								break;
							}
						}
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public object GetValue(int ordinal)
		{
			return resultSet.GetValue(ordinalMap[ordinal]);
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
			return resultSet.GetValue(ordinalMap[ordinal], type);
		}

		/// <summary>
		/// Retrieves the number of columns in ResultSet.
		/// </summary>
		/// <returns>The number of columns in Resultset.</returns>
		public int GetColumnCount()
		{
			// A failing transform reports zero columns rather than throwing.
			try {
				return GetMetadata().Length;
			} catch (Exception) {
				return 0;
			}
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
		}
	}
}
