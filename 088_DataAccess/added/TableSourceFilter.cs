using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The tables that SqlUtilities.GetTables gathers for ColumnQualifierRewriter and how each is copied, as its readable
	/// twins 087's TableMatcher and 089's NestedTableMatcher decide it: a pivot and a table-valued function without an alias
	/// are left out; with unwinding on, a nested join that has an alias is not taken itself but walked into; a copy keeps
	/// the identifying parts and the alias of a simple table or join part, the alias and join tree of a nested join, the
	/// query and alias of a nested query, else the name and alias.
	/// </summary>
	internal sealed class TableSourceFilter : ITableMatch
	{
		private readonly bool unwindNestedJoins;

		public TableSourceFilter(bool unwindNestedJoins)
		{
			this.unwindNestedJoins = unwindNestedJoins;
		}

		public SqlTable Create(SqlTable table, TablePartType type)
		{
			if (type == TablePartType.SimpleTable || type == TablePartType.JoinPart)
			{
				return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
			}
			if (type == TablePartType.NestedJoin)
			{
				return new SqlTable(table.GetAlias(), table.GetNestedJoin());
			}
			if (type == TablePartType.NestedQuery)
			{
				return new SqlTable(table.GetQuery(), table.GetAlias());
			}
			return new SqlTable(table.GetName(), table.GetAlias());
		}

		public bool Accept(SqlTable table, TablePartType type)
		{
			if (Unwind(table, type) || type == TablePartType.Pivot)
			{
				return false;
			}
			return !table.IsFunctionValueTable() || table.HasAlias();
		}

		public bool Unwind(SqlTable table, TablePartType type)
		{
			return type == TablePartType.NestedJoin && this.unwindNestedJoins && !string.IsNullOrEmpty(table.GetAlias());
		}
	}
}
