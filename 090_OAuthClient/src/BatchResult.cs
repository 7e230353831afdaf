using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Represents the result of an applied batch.
	/// </summary>
	internal class BatchResult {
		/// <summary>
		/// The parser representing the invoked batch.
		/// </summary>
		private SqlParser parser;
		/// <summary>
		/// The number of affected rows to the batched query.
		/// </summary>
		private int affectedRows = 0;
		/// <summary>
		/// The error.
		/// </summary>
		private Exception error;
		/// <summary>
		/// The number of rows in the batch.
		/// </summary>
		private int rowCount;

		/// <summary>
		/// Initializes a new instance of <see cref="BatchResult"/>.
		/// </summary>
		/// <param name="data">The batched query parser.</param>
		/// <param name="count">The number of rows in the batch.</param>
		public BatchResult(SqlParser data, int count) {
			// A new result starts with no error and zero affected rows until the batch runs.
			parser = data;
			// The row count is the number of staged rows this result is matched against; it is
			// fixed once set.
			rowCount = count;
			affectedRows = 0;
		}
		/// <summary>
		/// Updates the number of affected rows.
		/// </summary>
		/// <param name="count">The count to set.</param>
		public void SetAffectedRows(int count) {
			// Zero is also what a result keeps when its table had no rows or produced no result
			// info.
			affectedRows = count;
		}
		/// <summary>
		/// Updates the exception for this instance.
		/// </summary>
		/// <param name="exception">The exception instance.</param>
		public void SetError(Exception exception) {
			// A null argument clears any stored error.
			error = exception;
		}
		/// <summary>
		/// Returns the number of affected rows.
		/// </summary>
		/// <returns>The number of affected rows</returns>
		public int GetAffectedRows() {
			return affectedRows;
		}
		/// <summary>
		/// Returns the error if the query failed.
		/// </summary>
		/// <returns>The error.</returns>
		public Exception GetError() {
			return error;
		}
		/// <summary>
		/// Returns the number of rows in the batch.
		/// </summary>
		/// <returns>The number of rows</returns>
		public int GetRowCount() {
			return rowCount;
		}
	}
}
