using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Checks over parsed conditions, written from their callers (QueryAnalyzer): R accepts a single criteria that
	/// compares two columns (the callers then read both sides as columns).
	/// </summary>
	internal static partial class CriteriaChecks
	{
		public static bool R(SqlConditionNode condition)
		{
			return condition is SqlCriteria criteria && criteria.GetLeft() is SqlGeneralColumn && criteria.GetRight() is SqlGeneralColumn;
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
