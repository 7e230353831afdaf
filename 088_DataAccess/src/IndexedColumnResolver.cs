/*
 * Resolves a column by its position in a given SQL column list and returns the description at the
 * same index of a parallel array. The table argument is ignored, and a column not in the list
 * gives null.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class IndexedColumnResolver : ColumnResolver
	{
		private ColumnInfo[] columnInfos;

		private SqlCollection<SqlColumn> sqlColumns;

		public IndexedColumnResolver(SqlCollection<SqlColumn> columns, ColumnInfo[] infos)
		{
			sqlColumns = columns;
			columnInfos = infos;
		}

		public override ColumnInfo Resolve(SqlTable table, SqlColumn column)
		{
			int index = sqlColumns.IndexOf(column);
			if (index > -1)
			{
				return columnInfos[index];
			}
			return null;
		}
	}
}
