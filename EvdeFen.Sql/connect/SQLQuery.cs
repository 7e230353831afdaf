namespace EvdeFen.Sql
{
	public partial class SQLQuery
	{
		/// <summary>A query of command type 1 (System.Data.CommandType.Text), the type every other caller passes (the cross
		/// apply function's statement over its parser).</summary>
		public SQLQuery(SqlParser query) : this(query, 1)
		{
		}
	}
}
