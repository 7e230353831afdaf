using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// ResultSet class for the evaluation version.
	/// Constrains the records whose values can be referenced.
	/// </summary>
	internal sealed class TrialLimitResultSet : ResultSetBase
	{
		/// <summary>
		/// The number of records that can be referenced.
		/// </summary>
		private int remainingRows;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="resultSet">Target ResultSet object.</param>
		/// <param name="count">The number of records that are allowed to reference.</param>
		public TrialLimitResultSet(IResultSet resultSet, int count) : base(resultSet)
		{
			remainingRows = count;
		}
		
		/// <summary>
		/// Moves the pointer to the next of the current.
		/// </summary>
		/// <returns>True if moved successfully, false if not.</returns>
		public override bool Next()
		{
			// The counter stops at zero, so every row after the allowed count is masked.
			if (remainingRows > 0) {
				remainingRows--;
			}
			return base.Next();
		}

		/// <summary>
		/// Retrieves the value of the designated column in the current record of the ResultSet.
		/// </summary>
		/// <param name="ordinal">Target column number.</param>
		/// <returns>The column values.</returns>
		public override object GetValue(int ordinal)
		{
			object iResult = base.GetValue(ordinal);
			
			// Only string values of non-key columns are replaced, so numbers, dates and keys still
			// come through.
			if (remainingRows == 0 && iResult is string) {
				ColumnInfo[] li = base.GetMetadata();
				if (li != null && ordinal < li.Length) {
					ColumnInfo info = li[ordinal];	// Acquires ColumnInfo of corresponding ordinal
					
					// Get the keyColumn value is as it is.
					if (!info.GetIsKey()) {
						iResult = "N/A-Trial Version";
						// The text is cut to the column size so it never exceeds the declared
						// width; a size of 0 gives an empty string.
						if (info.GetColumnSize() < "N/A-Trial Version".Length) {
							iResult = "N/A-Trial Version".Substring(0, info.GetColumnSize());
						}
					}
				}
			}
			return iResult;
		}
	}
}
