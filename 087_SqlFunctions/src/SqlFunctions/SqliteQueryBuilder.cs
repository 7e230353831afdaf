/*
 * A SqlBuilder for SQLite that passes no dialect object to its base, uses its own clone of the
 * SQLite rebuild options, reports DEFAULT_DIALECT, and clones afresh.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class SqliteQueryBuilder : EvdeFen.Sql.SqlBuilder
	{
		public SqliteQueryBuilder() : 
			base((EvdeFen.Sql.Dialect)null)
		{
			this.SetBuildOptions(EvdeFen.Sql.RebuildOptions.SQLite.Clone());
		}
		public override string GetDialect()
		{
			return EvdeFen.Sql.SqlBuilder.DEFAULT_DIALECT;
		}
		public override EvdeFen.Sql.SqlBuilder Clone()
		{
			return new SqliteQueryBuilder();
		}
	}
}
