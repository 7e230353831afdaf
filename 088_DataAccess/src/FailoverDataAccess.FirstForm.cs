using EvdeFen.Sql;

namespace DataAccess
{
	// The engine's IDataAccess.GetColumns without a column name, through the four-argument call (as in EngineFirstForms.cs,
	// here in a file of its own).
	internal partial class FailoverDataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}
}
