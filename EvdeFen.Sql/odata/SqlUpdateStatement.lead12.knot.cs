namespace EvdeFen.Sql
{
	public partial class SqlUpdateStatement
	{
		/// <summary>
		/// The SET list from columns that carry their values (089's DeleteWriter and DuplicateUpdateWriter give
		/// SqlGeneralColumn(name, value)), split into columns and values as SqlBuilder's update columns are.
		/// </summary>
		public void SetColumns(SqlCollection<SqlColumn> c)
		{
			columns.Clear();
			values.Clear();
			foreach (SqlColumn column in c)
			{
				columns.Add(column);
				values.Add(column.GetValueExpr() ?? new SqlValueExpression("?"));
			}
		}
	}
}
