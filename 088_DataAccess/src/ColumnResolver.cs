/*
 * Base for resolvers that map a column reference and a table to a column description.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal abstract class ColumnResolver
	{
		public abstract ColumnInfo Resolve(SqlTable table, SqlColumn column);
	}
}
