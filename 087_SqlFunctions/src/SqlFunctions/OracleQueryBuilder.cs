/*
 * A SqlBuilder for Oracle: it uses OracleDialect with its own clone of the Oracle rebuild options,
 * reports ORACLE_DIALECT, and clones into a fresh builder.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class OracleQueryBuilder : EvdeFen.Sql.SqlBuilder
	{
		public OracleQueryBuilder() : 
			base(new EvdeFen.Sql.OracleDialect())
		{
			this.SetBuildOptions(EvdeFen.Sql.RebuildOptions.Oracle.Clone());
		}
		public override string GetDialect()
		{
			return EvdeFen.Sql.SqlBuilder.ORACLE_DIALECT;
		}
		public override EvdeFen.Sql.SqlBuilder Clone()
		{
			return new OracleQueryBuilder();
		}
	}
}
