/*
 * Walks a parsed query and swaps each plain table that names a user-defined view for a nested
 * query built from that view's definition. Columns are redirected to the nested table's alias. In
 * check-only mode the query is left unchanged, and the expander only records whether any view
 * reference was found.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class NestedViewExpander : SqlModifier
	{
		private ItemList<ViewDefinition> definitions;

		private bool changed;

		private bool checkOnly;
	
		private bool nestedFound;

		private bool ignoreSchema;

		public NestedViewExpander(bool checkOnly, bool ignoreSchema)
		{
			this.checkOnly = checkOnly;
			this.ignoreSchema = ignoreSchema;
		}
	
		/// <summary>
		/// Each call resets changed but not nestedFound.
		/// </summary>
		public bool Rewrite(ItemList<ViewDefinition> definitions, SqlParser sp)
		{
			this.definitions = definitions;
			changed = false;
	
			Modify(sp);
	
			return changed;
		}
	
		public bool HasTopLevelChange()
		{
			return nestedFound;
		}

		protected override SqlTable Visit(SqlTable table)
		{
			if (!table.IsNestedJoinTable() && !table.IsNestedQueryTable())
			{
				// Each definition in turn may replace the table; a definition that does not match
				// returns the same object, which the reference test below depends on.
				SqlTable resolved = table;
				using (ItemEnumerator2<ViewDefinition> it = definitions.GetItemEnumerator()) {
					while (it.MoveNext()) { resolved = it.Current.ResolveTable(resolved, ignoreSchema);
					}
				}

				if (resolved != table)
				{
					changed = true;
				}
	
				if (checkOnly)
				{
					// Check-only mode keeps the original table and copies the cumulative changed
					// flag into nestedFound.
					nestedFound = changed;
					return table;
				}
				return resolved;
			}
	
			return base.Visit(table);
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (column is SqlGeneralColumn)
			{
				SqlTable table = null;

				if (column.GetTable() == null)
				{
					// An unqualified column is taken to belong to the statement's main table.
					table = _statement.GetTable();
				}
				else
				{
					table = column.GetTable();
				}

				if (table != null)
				{
					SqlTable original = table;

					using (ItemEnumerator2<ViewDefinition> it = definitions.GetItemEnumerator()) {
						while (it.MoveNext()) { table = it.Current.ResolveTable(table, ignoreSchema);
						}
					}

					if (!checkOnly && original != table && table.IsNestedQueryTable())
					{
						if (column is SqlWildcardColumn)
						{
							// The rebuilt column refers to the table only by alias, so it binds to
							// the nested query rather than to the view name.
							return new SqlWildcardColumn(new SqlTable(table.GetAlias()));
						}
						else
						{
							return new SqlGeneralColumn(new SqlTable(table.GetAlias()), column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
						}
					}
				}
			}
		
			return base.Visit(column);
		}
	}
}
