namespace EvdeFen.Sql
{
	/// <summary>
	/// The column names that a table of a WITH clause gives its query's columns (WITH t(a, b) AS ...), which 089's
	/// ODataConnection2 puts on the query's columns in their order: the engine's parser reads no WITH (GetWithClause gives
	/// none), so no table carries such names (null).
	/// </summary>
	public partial class SqlTable
	{
		public SqlFunctions.ItemList<string> GetColumns()
		{
			return null;
		}
	}
}
