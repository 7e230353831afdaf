/*
 * A SqlBuilder for MySQL: it uses MySQLDialect with its own clone of the MySQL rebuild options,
 * reports MYSQL_DIALECT, and clones into a fresh builder.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class MySqlQueryBuilder : EvdeFen.Sql.SqlBuilder
	{
		public MySqlQueryBuilder() : 
			base(new EvdeFen.Sql.MySQLDialect())
		{
			this.SetBuildOptions(EvdeFen.Sql.RebuildOptions.MySQL.Clone());
		}
		public override string GetDialect()
		{
			return EvdeFen.Sql.SqlBuilder.MYSQL_DIALECT;
		}
		public override EvdeFen.Sql.SqlBuilder Clone()
		{
			return new MySqlQueryBuilder();
		}
	}
}
