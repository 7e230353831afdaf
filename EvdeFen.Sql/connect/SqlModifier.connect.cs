namespace EvdeFen.Sql
{
	public abstract partial class SqlModifier
	{
		/// <summary>Visits a list of the clause being walked as a whole (087's modifiers drop or add columns there); the list
		/// returned takes its place.</summary>
		protected virtual SqlCollection<T> Visit<T>(SqlCollection<T> items)
		{
			return items;
		}

		/// <summary>The select list as a whole, before its columns one by one: what Visit returns is put back in place.</summary>
		private bool VisitColumnList(SqlStatement statement)
		{
			SqlCollection<SqlColumn> columns = statement.GetColumns();
			if (columns == null)
			{
				return false;
			}
			SqlCollection<SqlColumn> visited = Visit(columns);
			if (visited == columns)
			{
				return false;
			}
			SqlCollection<SqlColumn> kept = new SqlCollection<SqlColumn>();
			kept.AddRange(visited);
			columns.Clear();
			columns.AddRange(kept);
			return true;
		}
	}
}
