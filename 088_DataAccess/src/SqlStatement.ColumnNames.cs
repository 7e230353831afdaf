namespace DataAccess
{
	internal static class SqlStatementColumnNames
	{
		// 090's ChainStatementExtensions.GetColumnNames: the names of the statement's columns, the alias when there is one
		public static EvdeFen.Sql.SqlCollection<string> GetColumnNames(this EvdeFen.Sql.SqlStatement statement)
		{
			EvdeFen.Sql.SqlCollection<string> names = new EvdeFen.Sql.SqlCollection<string>();
			if (statement.GetColumns() != null)
			{
				foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns())
				{
					names.Add(column.GetValueName());
				}
			}
			return names;
		}
	}
}
