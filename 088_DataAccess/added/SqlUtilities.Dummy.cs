using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The engine's test for the placeholder table that a query without a source reads (DummyResultSet's "#dummy",
	/// the "DUMMY" table of the data accesses, 087's "#DUMMY"), which 088 asks of the engine's SqlUtilities.
	/// </summary>
	internal static class SqlUtilitiesDummy
	{
		extension(SqlUtilities)
		{
			public static bool IsDummyTable(string name)
			{
				return name != null && (name.Equals("DUMMY", System.StringComparison.OrdinalIgnoreCase) || name.EndsWith("#DUMMY", System.StringComparison.OrdinalIgnoreCase));
			}
		}
	}
}
