namespace EvdeFen.Sql
{
	/// <summary>SqlTable's constructors that 088's AliasLengthLimiter (in the build) and the knots call.</summary>
	public partial class SqlTable
	{
		/// <summary>A derived table (a query standing as a table) under a name and an alias.</summary>
		public SqlTable(SqlQueryStatement query, string name, string alias) : this(null, null, name, alias, null, null, query, null, null, null)
		{
		}

		/// <summary>The table of a table-valued function's values.</summary>
		public SqlTable(SqlTableValues tableValueFunction) : this(null, null, null, null, null, null, null, tableValueFunction, null, null)
		{
		}
	}
}
