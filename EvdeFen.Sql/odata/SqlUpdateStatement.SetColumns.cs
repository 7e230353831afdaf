namespace EvdeFen.Sql
{
	public partial class SqlUpdateStatement
	{
		/// <summary>
		/// The SET list from columns that carry their values (089's DeleteWriter and DuplicateUpdateWriter give
		/// SqlGeneralColumn(name, value); SqlBuilder's update columns), split into columns and values.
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
