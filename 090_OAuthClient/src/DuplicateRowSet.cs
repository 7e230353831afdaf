using System;
using System.Globalization;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's MetadataResultSet2: the duplicate rows a writer set aside, replayed as a result set (u is AddRow); 090's ColumnValueConverter stands for ConnectionTypeConverter.
	internal sealed class DuplicateRowSet : IResultSet
	{
		private readonly ColumnInfo[] columns;
		private readonly ColumnValueConverter converter = new ColumnValueConverter(null);
		private ItemList<object[]> rows = new ItemList<object[]>();
		private int position = -1;

		public DuplicateRowSet(ColumnInfo[] columns) { this.columns = columns; }
		public void u(object[] row) => rows.Add(row);
		public bool Previous() { if (position == 0) return false; position--; return true; }
		public bool Next() { if (position == rows.Count - 1) return false; position++; return true; }
		public bool Absolute(int row) => row >= 0 && row < position;
		public void Close() { position = -1; rows = new ItemList<object[]>(); }
		public ColumnInfo[] GetMetadata() => columns;
		public object GetValue(int index) => rows[position][index];
		public object GetValue(int index, int dataType)
		{
			object value = rows[position][index];
			if (value == null || dataType == columns[index].GetDataType()) return value;
			return converter.ConvertValue(Convert.ToString(value, CultureInfo.InvariantCulture), dataType, columns[index].GetScale());
		}
		public int GetColumnCount() => rows[position].Length;
		public int GetRowsAffected() => -1;
		public void AddNextPageWatcher(INextPageWatcher watcher) { }
	}
}
