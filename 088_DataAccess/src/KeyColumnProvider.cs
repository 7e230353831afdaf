/*
 * Returns the key columns from the executor's column metadata for a data set, each as a
 * SqlGeneralColumn built with its column name in both arguments; other columns are skipped.
 */
namespace DataAccess {
	using System;
	using EvdeFen.Sql;
	internal class KeyColumnProvider : IColumnLoader {
		public virtual SqlCollection<SqlColumn> LoadColumns(IDataMetadata dataSet, QueryExecutor tableBrowser) {
			SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
			ColumnInfo[] columns = tableBrowser.GetColumnMetadata(dataSet);
			foreach (ColumnInfo column in columns) {
				String columnName = column.GetColumnName();
				if (column.GetIsKey()) {
					result.Add(new SqlGeneralColumn(columnName, columnName));
				}
			}
			return result;
		}
	}
}
