namespace EvdeFen.Sql
{
	public partial class SqlColumn
	{
		/// <summary>The name of the table that qualifies the column (null when it has none).</summary>
		public string GetTableName()
		{
			return table == null ? null : table.GetName();
		}

		/// <summary>table.column (the table by its alias, else its name), or the column alone, as SqlGeneralColumn and SqlFormulaColumn
		/// give it: 088's AnalyticsRequestBuilder asks a select column for it (a formula's function name) where it holds it as a SqlColumn.</summary>
		public string GetFullName()
		{
			return table == null ? GetName() : table.GetValueName() + "." + GetName();
		}
	}
}
