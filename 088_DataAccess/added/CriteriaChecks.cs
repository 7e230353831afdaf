using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Checks over parsed conditions that QueryAnalyzer calls: R accepts a single criteria that
	/// compares two columns (the callers then read both sides as columns); C (AnonymousAliasAssigner) puts a join in
	/// place of another in a join chain.
	/// </summary>
	internal static partial class CriteriaChecks
	{
		public static bool R(SqlConditionNode condition)
		{
			return condition is SqlCriteria criteria && criteria.GetLeft() is SqlGeneralColumn && criteria.GetRight() is SqlGeneralColumn;
		}

		/// <summary>
		/// The join chain from table with newJoin in place of the first join equal to oldJoin; only the tables on the way
		/// to it are rebuilt, and the same table comes back when none is equal. 087's SqlRewriteHelpers.ReplaceJoin is its
		/// twin.
		/// </summary>
		public static SqlTable C(SqlTable table, SqlJoin oldJoin, SqlJoin newJoin)
		{
			if (table == null || oldJoin == null)
			{
				return table;
			}
			if (oldJoin.Equals(table.GetJoin()))
			{
				return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), newJoin, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			}
			if (table.GetJoin() != null)
			{
				SqlJoin join = table.GetJoin();
				SqlTable replaced = C(join.GetTable(), oldJoin, newJoin);
				if (replaced != join.GetTable())
				{
					return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), new SqlJoin(join.GetJoinType(), replaced, join.GetCondition(), join.IsEach(), join.HasOuter()), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
				}
			}
			return table;
		}
	}

	/// <summary>
	/// The engine's window functions by name (TumblingWindow, HoppingWindow, _ROW_NUMBER_, as 087's SelectPlanner.IsWindowName
	/// names them), which QueryAnalyzer asks of the engine's SqlUtilities.
	/// </summary>
	internal static class SqlUtilitiesWindow
	{
		extension(SqlUtilities)
		{
			public static bool IsWindowFunctions(string name)
			{
				return StringUtil.Iq(name, "TumblingWindow") || StringUtil.Iq(name, "HoppingWindow") || StringUtil.Iq(name, "_ROW_NUMBER_");
			}
		}
	}
}
