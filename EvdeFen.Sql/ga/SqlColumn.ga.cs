namespace EvdeFen.Sql
{
	public partial class SqlColumn
	{
		/// <summary>The name of the table that qualifies the column (null when it has none).</summary>
		public string GetTableName()
		{
			return table == null ? null : table.GetName();
		}
	}
}
