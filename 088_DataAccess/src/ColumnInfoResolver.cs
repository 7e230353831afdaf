/*
 * Maps a query column to result metadata by its position in the expanded column list. That index
 * selects both the result-set column and, when present, the separately gathered meta info, so both
 * arrays must follow the same column order. The SQL column's own name and alias win, and the
 * result metadata fills any that are missing. A column not in the list resolves to null.
 */
using System;

using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;

namespace DataAccess {
	internal sealed class ColumnInfoResolver : ColumnResolver {
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns;
		private EvdeFen.Sql.ColumnInfo[] resultColumns;
		private EvdeFen.Sql.ColumnInfo[] metaColumns;
		public ColumnInfoResolver(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection2, EvdeFen.Sql.ColumnInfo[] columnInfoArr, EvdeFen.Sql.ColumnInfo[] columnInfoArr2)
			: base() {
			this.columns = sqlCollection;
			this.sourceColumns = sqlCollection2;
			// The constructor's third argument becomes metaColumns and its fourth becomes
			// resultColumns.
			this.resultColumns = columnInfoArr2;
			this.metaColumns = columnInfoArr;
		}

		public override EvdeFen.Sql.ColumnInfo Resolve(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.SqlColumn sqlColumn) {
			int index = this.columns.IndexOf(sqlColumn);
			if (index > -1) {
				EvdeFen.Sql.ColumnInfo columnInfo = this.resultColumns[index];
				EvdeFen.Sql.ColumnInfo columnInfo2 = this.metaColumns == null ? columnInfo : this.metaColumns[index];
				EvdeFen.Sql.SqlColumn column = this.columns.Get(index);
				String columnName = column.GetColumnName() == null ? columnInfo.GetColumnName() : column.GetColumnName();
				String alias = column.GetAlias() == null ? columnInfo.GetColumnAlias() : column.GetAlias();
				return EvdeFen.Sql.MetaInfo.CreateFrom(index, column.GetTableName(), (string)null, columnName, alias, columnInfo2);
			}
			return null;
		}
	}
}
