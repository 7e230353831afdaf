using EvdeFen.Sql;

namespace DataAccess
{
	// The engine's IDataAccess.GetColumns without a column name, through the four-argument call (as EngineFirstForms.cs;
	// a file of its own, since this class is outside the knot).
	internal partial class FailoverDataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}
}
