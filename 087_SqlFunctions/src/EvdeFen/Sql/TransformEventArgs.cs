using System;

namespace EvdeFen.Sql {
	/// <summary>
	/// Carries a query and its source columns, fixed at construction, plus public fields for a row
	/// and for transformed columns and rows.
	/// </summary>
	public sealed class TransformEventArgs : EventArgs
	{
		public readonly SqlParser Query;
		public readonly ColumnInfo[] Columns;
		public TransformRow Row;
		public ColumnInfo[] TransformedColumns;
		public TransformRow[] TransformedRows;

		public TransformEventArgs(SqlParser query, ColumnInfo[] columns)
		{
			Query = query;
			Columns = columns;
		}
	}
}
