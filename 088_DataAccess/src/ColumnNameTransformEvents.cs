using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Schema conversion that shortens and rewrites column names.
	/// </summary>
	internal sealed class ColumnNameTransformEvents : ITransformEvents
	{
		/// <summary>
		/// The length of column names to shorten.
		/// </summary>
		private int maxNameLength;
		
		/// <summary>
		/// Whether to check too long column names or not.
		/// </summary>
		private bool truncateNames;

		/// <summary>
		/// Character string transformation rule.
		/// </summary>
		private string namePattern;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ColumnNameTransformEvents()
		{
			maxNameLength = 0;
			truncateNames = false;
			namePattern = null;
		}

		/// <summary>
		/// Sets the length of column names to shorten.
		/// </summary>
		/// <param name="maxColumns">The length of column names</param>
		public void SetMaxNameLength(int maxColumns)
		{
			maxNameLength = maxColumns;
		}

		/// <summary>
		/// Sets whether to check too long column names or not.
		/// </summary>
		/// <param name="enhancedColumnNames">Whether to check too long column names or not</param>
		public void SetTruncateNames(bool enhancedColumnNames)
		{
			truncateNames = enhancedColumnNames;
		}

		/// <summary>
		/// Sets the character string transformation rule.
		/// </summary>
		/// <param name="definition">The character string transformation rule</param>
		public void SetNamePattern(string definition)
		{
			namePattern = definition;
		}

		/// <summary>
		/// Performs the schema conversion.
		/// </summary>
		/// <param name="e">Arguments for the schema conversion event.</param>
		public void FireTransformSchema(TransformEventArgs e)
		{
			// Either a length limit or the truncate flag switches on shortening; the pattern is
			// applied separately, after shortening.
			bool b1 = (maxNameLength > 0 || truncateNames);
			bool b2 = !StringUtil.IsNullOrEmpty(namePattern);
			if (b1|| b2) {
				int columnSize = e.Columns.Length;
				e.TransformedColumns = new ColumnInfo[columnSize];
				ColumnNamePattern transformHelper = null;
				KeyValueMap<string, string> truncatedNameMap = null;
				SqlTable sqlTable = null;
				for (int i = 0; i < columnSize; i++) {
					ColumnInfo info = e.Columns[i];
					// The alias takes precedence over the column name as the source of the new
					// name.
					string name = (info.GetColumnAlias() == null ? info.GetColumnName() : info.GetColumnAlias());
					if (b1) {
						// Shorten the name and keep it unique.
						if (truncatedNameMap == null) {
							// The map and table are created lazily and shared across all columns,
							// so uniqueness holds over the whole result set.
							truncatedNameMap = new KeyValueMap<string, string>();
						}
						if (sqlTable == null) {
							sqlTable = new SqlTable("");
						}
						name = ColumnNameNormalizer.MakeUniqueName(truncatedNameMap, sqlTable, name, maxNameLength, truncateNames);
						// Records the chosen name so later columns that shorten to the same text
						// get a different one.
						truncatedNameMap.x(sqlTable.GetFullName()+"["+StringUtil.av(name)+"]", name);
					}
					if (b2) {
						// Rewrite the name by the rule.
						if (transformHelper == null) {
							transformHelper = new ColumnNamePattern(namePattern);
						}
						name = transformHelper.Sanitize(name);
					}
					// The original column name is kept and the new name goes in as the alias, so
					// lookups by the source name still match.
					e.TransformedColumns[i] = MetaInfo.CreateFrom(info.GetOrdinal(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), name, info);
				}
			} else {
				// With no rules configured the columns pass through unchanged, but
				// TransformedColumns is still set rather than left null.
				e.TransformedColumns = e.Columns;
			}
		}
	}
}
