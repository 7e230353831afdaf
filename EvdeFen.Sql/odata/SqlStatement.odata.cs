namespace EvdeFen.Sql
{
	public partial class SqlStatement
	{
		/// <summary>
		/// The name of the table that a column's qualifier names (its alias or name, see GetResolvedTable),
		/// the qualifier itself when no table of the statement has it (089's ODataConnection2 keys
		/// its column sets by this name).
		/// </summary>
		public string GetResolvedTableName(string qualifier)
		{
			SqlTable table = GetResolvedTable(qualifier);
			return table != null && table.GetName() != null ? table.GetName() : qualifier;
		}
	}
}
