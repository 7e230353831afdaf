/*
 * Wraps a raw query result and rebuilds its column metadata. A column whose name matches a
 * replicated table column takes that column's catalog, types, size and description. Any other
 * column, such as version and sync marker columns, keeps its reported type but takes the table
 * identity of the first replicated column. Values are read using the rebuilt metadata's data type.
 * SyncResultSet reuses the two MetaInfo factory methods so that its marker columns follow the same
 * rules.
 */
using EvdeFen.Sql;

namespace DataAccess {
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using IResultSet = EvdeFen.Sql.IResultSet;
	using MetaInfo = EvdeFen.Sql.MetaInfo;
	using QueryParameter = EvdeFen.Sql.QueryParameter;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using SqlValueExpression = EvdeFen.Sql.SqlValueExpression;

	/// <summary>
	/// Result set that maps the columns of a query result to the columns of the replicated table
	/// </summary>
	internal sealed class ColumnMappedResultSet: IResultSet {

		/// <summary>
		/// Stands in for size and precision, with DEFAULT_SCALE for scale, when a column of type
		/// code 7 reports no positive precision.
		/// </summary>
		private static readonly int DEFAULT_PRECISION = 38;
		private static readonly int DEFAULT_SCALE = 0;

		private IResultSet results;
		private MetaInfo[] metadata;
		private CoreTypeConverter converter;

		/// <summary>
		/// infoCols is read at index 0, so it needs at least one entry; that entry supplies the
		/// table identity for result columns that match no replicated column. Name matching ignores
		/// case, and the first match wins.
		/// </summary>
		public ColumnMappedResultSet(IResultSet results, ColumnInfo[] infoCols) {
			this.results = results;
			this.converter = CoreTypeConverter.Default.Clone();
			ColumnInfo[] cols = results.GetMetadata();
			this.metadata = new MetaInfo[cols.Length];

			for (int i = 0; i < cols.Length; i++) {
				metadata[i] = CreateMetaInfo(cols[i], infoCols[0].GetCatalogName(),
					infoCols[0].GetSchemaName(), infoCols[0].GetTableName(), infoCols[0].GetTableAlias());

				for (int j = 0; j < infoCols.Length; j++) {
					if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), infoCols[j].GetColumnName())) {
						metadata[i] = CreateOverrideMetaInfo(infoCols[j]);
						break;
					}
				}
			}
		}

		public bool Previous() {
			return false;
		}

		public bool Next() {
			return results.Next();
		}

		public bool Absolute(int row) {
			return false;
		}

		public void Close() {
			if (results != null)
				results.Close();
		}

		public ColumnInfo[] GetMetadata() {
			ColumnInfo[] cols = this.metadata;
			return cols;
		}

		/// <summary>
		/// Converts to the type stored in the rebuilt metadata, so a column overridden from the
		/// table definition comes back as the table's type rather than the query's.
		/// </summary>
		public object GetValue(int columnIndex) {
			return results.GetValue(columnIndex, metadata[columnIndex].GetDataType());
		}

		public object GetValue(int columnIndex, int targetSqlType) {
			return results.GetValue(columnIndex, targetSqlType);
		}

		public int GetColumnCount() {
			return 0;
		}

		public int GetRowsAffected() {
			return 0;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) {
		}

		/// <summary>
		/// Builds metadata entirely from the replicated column, using its table name for both table
		/// and alias. Example: a type-7 column with precision 0 gets size 38, precision 38 and
		/// scale 0; any other column keeps its own size, precision and scale.
		/// </summary>
		protected internal MetaInfo CreateOverrideMetaInfo(ColumnInfo column) {
			bool propagatePrecision = true;

			if (column.GetDataType() == 7 && column.GetPrecision() <= 0)
				propagatePrecision = false;

			return new MetaInfo(
				column.GetOrdinal(),
				column.GetCatalogName(),
				column.GetSchemaName(),
				column.GetTableName(),
				column.GetTableName(),
				column.GetColumnName(),
				column.GetColumnName(),
				column.GetDataType(),
				column.GetBinaryDataType(),
				(propagatePrecision ? column.GetColumnSize(): ColumnMappedResultSet.DEFAULT_PRECISION),
				(propagatePrecision ? column.GetPrecision(): ColumnMappedResultSet.DEFAULT_PRECISION),
				(propagatePrecision ? column.GetScale(): ColumnMappedResultSet.DEFAULT_SCALE),
				false,
				false,
				false,
				true,
				false,
				false,
				false,
				column.GetDescription(),
				column.GetReference(),
				InfoUtilities.GetExtraInfo(column)
			);

		}

		protected internal MetaInfo CreateMetaInfo(ColumnInfo column, string catalog, string schema, string table, string tableAlias) {
			bool propagatePrecision = true;

			if (column.GetDataType() == 7 && column.GetPrecision() <= 0)
				propagatePrecision = false;

			// The deleted marker is forced to type code 3 for both data and binary type, so
			// GetValue reads the CASE result as that type regardless of what the query reported.
			if (StringUtil.EqualsIgnoreCase(column.GetColumnName(), "_cdatasync_deleted")) {
				return new MetaInfo(
					column.GetOrdinal(),
					catalog,
					schema,
					table,
					tableAlias,
					column.GetColumnName(),
					column.GetColumnName(),
					3,
					3,
					(propagatePrecision ? column.GetColumnSize(): ColumnMappedResultSet.DEFAULT_PRECISION),
					(propagatePrecision ? column.GetPrecision(): ColumnMappedResultSet.DEFAULT_PRECISION),
					(propagatePrecision ? column.GetScale(): ColumnMappedResultSet.DEFAULT_SCALE),
					false,
					false,
					false,
					true,
					false,
					false,
					false,
					column.GetDescription(),
					column.GetReference(),
					InfoUtilities.GetExtraInfo(column)
				);
			} else {
				// Every other column keeps its reported types but is relabelled with the table
				// identity passed in.
				return new MetaInfo(
					column.GetOrdinal(),
					catalog,
					schema,
					table,
					tableAlias,
					column.GetColumnName(),
					column.GetColumnName(),
					column.GetDataType(),
					column.GetBinaryDataType(),
					(propagatePrecision ? column.GetColumnSize(): ColumnMappedResultSet.DEFAULT_PRECISION),
					(propagatePrecision ? column.GetPrecision(): ColumnMappedResultSet.DEFAULT_PRECISION),
					(propagatePrecision ? column.GetScale(): ColumnMappedResultSet.DEFAULT_SCALE),
					false,
					false,
					false,
					true,
					false,
					false,
					false,
					column.GetDescription(),
					column.GetReference(),
					InfoUtilities.GetExtraInfo(column)
				);
			}
		}
	}
}
