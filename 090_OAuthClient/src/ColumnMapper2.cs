/*
 * Common base for the mappers that turn a parsed SQL column into its ColumnInfo.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract class ColumnMapper2
	{
		public abstract ColumnInfo MapColumn(SqlTable table, SqlColumn column);
	}
}
