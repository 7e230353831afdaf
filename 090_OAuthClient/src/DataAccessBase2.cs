using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>The engine's three-argument GetColumns of a layer of the chain: its four-argument form without a column filter.</summary>
	abstract internal partial class DataAccessBase2
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return this.GetColumns(catalog, schema, table, null); }
	}
}
