/*
 * Tells the table collector which table parts to accept, which nested joins to unwind into their
 * member tables, and how to copy an accepted part. Nested joins are unwound only when the
 * constructor flag is set and AliasHelper.v returns false for the join's alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class TableMatcher : ITableMatch
	{
		private bool unwindNestedJoins;

		public TableMatcher(bool a)
		{
			this.unwindNestedJoins = a;
		}

		public SqlTable Create(SqlTable a, TablePartType b)
		{
			// Each copy is built from only identity parts and the alias; simple tables and join
			// parts are built alike, and other part types keep only name and alias.
			if (TablePartType.SimpleTable == b)
			{
				return new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias());
			}
			if (b == TablePartType.NestedJoin)
			{
				return new SqlTable(a.GetAlias(), a.GetNestedJoin());
			}
			if (TablePartType.NestedQuery == b)
			{
				return new SqlTable(a.GetQuery(), a.GetAlias());
			}
			if (TablePartType.JoinPart == b)
			{
				return new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias());
			}
			return new SqlTable(a.GetName(), a.GetAlias());
		}

		public bool Accept(SqlTable a, TablePartType b)
		{
			// Rejects pivots, function-valued tables without an alias, and exactly those nested
			// joins that Unwind unwinds, so a nested join is never both accepted and unwound.
			return (b != TablePartType.NestedJoin || !this.unwindNestedJoins || !TableMatcher.IsUnwindableAlias(a.GetAlias())) && (b != TablePartType.Pivot && (!a.IsFunctionValueTable() || a.HasAlias()));
		}

		public bool Unwind(SqlTable a, TablePartType b)
		{
			return b == TablePartType.NestedJoin && this.unwindNestedJoins && TableMatcher.IsUnwindableAlias(a.GetAlias());
		}

		private static bool IsUnwindableAlias(string a)
		{
			return !AliasHelper.v(a);
		}
	}
}
