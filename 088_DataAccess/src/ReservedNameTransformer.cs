using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The schema transform that GoogleBigQueryAccess gives for its provider pseudo-columns (_PARTITION, _TABLE_, ...): a column
	/// of one of the names given (any case) is made read-only, so DDL and temp-table copies leave it out; the others pass as
	/// they are. A transform event as ColumnNameTransformEvents is one (089's ColumnTransformEvents), over ColumnInfo.CreateFrom.
	/// </summary>
	internal sealed class ReservedNameTransformer : ITransformEvents
	{
		private string[] readonlyColumns = new string[0];

		public void SetReadonlyColumns(string[] names)
		{
			readonlyColumns = names ?? new string[0];
		}

		public void FireTransformSchema(TransformEventArgs e)
		{
			ColumnInfo[] columns = new ColumnInfo[e.Columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo c = e.Columns[i];
				columns[i] = c.GetIsReadonly() || System.Array.FindIndex(readonlyColumns, name => string.Equals(name, c.GetColumnName(), System.StringComparison.OrdinalIgnoreCase)) < 0 ? c
					: ColumnInfo.CreateFrom(c, c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), c.GetColumnName(), c.GetColumnAlias(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), true, c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference());
			}
			e.TransformedColumns = columns;
		}
	}
}
