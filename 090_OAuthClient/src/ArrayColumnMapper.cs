/*
 * Maps a column to metadata by position: columns and columnInfos are parallel, so the column's
 * index in columns selects its ColumnInfo, and a column not found gives null.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class ArrayColumnMapper : ColumnMapper2
	{
		public ArrayColumnMapper(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
		{
			this.columns = columns;
			this.columnInfos = columnInfos;
		}

		public override ColumnInfo MapColumn(SqlTable table, SqlColumn column)
		{
			int num = this.columns.IndexOf(column);
			ColumnInfo result;
			if (num > -1)
			{
				result = this.columnInfos[num];
			}
			else
			{
				result = null;
			}
			return result;
		}

		private ColumnInfo[] columnInfos;

		private SqlCollection<SqlColumn> columns;
	}
}
