namespace EvdeFen.Sql
{
	public partial class SqlBuilder
	{
		/// <summary>The items of a GROUP BY without the keyword, as Build writes a SELECT's (088's statement info reads them as
		/// it reads BuildOrderBy's).</summary>
		public string BuildGroupBy(SqlCollection<SqlExpression> groupBy)
		{
			return BuildList(groupBy);
		}
	}
}
