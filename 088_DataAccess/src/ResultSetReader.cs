using System;
using System.Data;

using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;

namespace DataAccess
{
	/// <summary>
	/// Adapts a cache result set and the statement that produced it to the ResultReader contract;
	/// Close releases both.
	/// </summary>
	internal sealed class ResultSetReader : ResultReader {
		private EvdeFen.Sql.IResultSet resultSet;
		private EvdeFen.Sql.IDataStatement stmt;
		private String[] columnNames;

		public ResultSetReader(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.IResultSet rs) {
			this.stmt = stmt;
			this.resultSet = rs;
			EvdeFen.Sql.ColumnInfo[] columns = null;
			int columnCount = 0;
			// Metadata failures are swallowed so the reader still opens, reporting zero column
			// names instead of throwing.
			try {
				columns = this.resultSet.GetMetadata();
				columnCount = columns.Length;
			}
			catch (Exception) {
			}
			columnNames = new String[columnCount];
			for (int i = 0; i < columnCount; i++) {
				columnNames[i] = columns[i].GetColumnName();
			}
		}

		public override int GetOrdinal(String colName) {
			if (this.resultSet == null) {
				return -1;
			}
			// Metadata is re-read on each lookup rather than using the cached names; any failure
			// or no match yields -1.
			try {
				EvdeFen.Sql.ColumnInfo[] columns = this.resultSet.GetMetadata();
				int len = columns == null ? 0 : columns.Length;
				for (int i = 0; i < len; i++) {
					EvdeFen.Sql.ColumnInfo c = columns[i];
					if (StringSlicer.o(colName, c.GetColumnName())) {
						return i;
					}
				}
			}
			catch (Exception) {
			}
			return -1;
		}

		/**
		 * Advances the cursor.
		 * @return If true, cursor is advanced successfully. If false, cursor
		 *         reached EOF (no more data).
		 */
		public override bool MoveNext() {
			if (this.resultSet != null) {
				try {
					return this.resultSet.Next();
				}
				catch (Exception) {
				}
			}
			return false;
		}

		public override String[] GetColumnNames() {
			return columnNames;
		}

		public override String[] GetColumnAliases() {
			return null;
		}

		public override int GetRowCount() {
			throw ErrorFactory.Y("NotImplemented", "This feature is not yet implemented.");
		}

		public override bool IsNull(int colIndex) {
			if (this.resultSet == null) {
				return false;
			}

			// GetValue throwing NoValueException is the signal used here; any other failure is
			// wrapped in a ProviderException.
			try {
				this.resultSet.GetValue(colIndex);
				return true;
			}
			catch (NoValueException) {
				return false;
			}
			catch (Exception e) {
				throw new ProviderException("", StringUtil.sw(e), e);
			}
		}

		/**
		 * Returns the value as a String of the specified column in the current
		 * row.
		 * @param colIndex The index number of the column in the headers.
		 * @return The column data as a string, or null if the value is SQL NULL.
		 */
		public override String GetString(int colIndex) {
			if (this.resultSet == null) {
				return null;
			}
			// A NoValueException falls through to the null return, so a missing value reads as
			// null rather than an error.
			try {
				return (string)this.resultSet.GetValue(colIndex, 16);
			}
			catch (NoValueException) {
			}
			catch (Exception e) {
				throw new ProviderException("", StringUtil.sw(e), e);
			}
			return null;

		}

		public override int GetBytes(int colIndex, byte[] data, int start, int end) {
			throw ErrorFactory.Y("", "Not Implemented.");
		}

		/**
		 * Closes the ResultSet and the statement associated with it.
		 */
		public override void Close() {
			// Each close is attempted independently so a failure closing the result set still lets
			// the statement close.
			try {
				this.resultSet.Close();
			}
			catch (Exception) {
			}
			try {
				this.stmt.Close();
			}
			catch (Exception) {
			}
		}

	}
}
