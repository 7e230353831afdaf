/*
 * Abstract IColumnResolver base whose subclasses implement ResolveColumn to yield one column's
 * DataStream.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Lite;
namespace SqlFunctions
{
	internal abstract class ColumnValueConverter2 : IColumnResolver
	{
		public abstract DataStream ResolveColumn(ProviderConnection2 connection, EvdeFen.Sql.ColumnInfo column, DataRow2 row);

		protected ColumnValueConverter2()
		{
		}
	}
}
