using EvdeFen.Sql;

namespace SqlFunctions
{
	// 087's TableNormalizer flattens a FROM clause's joins with it.
	public static partial class AliasHelper
	{
		/// <summary>Adds to joins, in order, every join reached from a joined table: those inside its nested join, then its
		/// own chain (TableNormalizer reads the collection's size on each pass, so the joins added are flattened too), as
		/// 089's twin NestedJoinNormalizer collects them at the same place (its ExpressionChecker.LW).</summary>
		public static void Ro(SqlCollection<SqlJoin> joins, SqlTable table)
		{
			if (table == null)
			{
				return;
			}
			if (table.IsNestedJoinTable())
			{
				Ro(joins, table.GetNestedJoin());
			}
			if (table.HasJoin())
			{
				joins.Add(table.GetJoin());
				Ro(joins, table.GetJoin().GetTable());
			}
		}
	}
}
