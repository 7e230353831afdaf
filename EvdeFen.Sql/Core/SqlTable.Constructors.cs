namespace EvdeFen.Sql
{
	/// <summary>SqlTable's constructors that 088's AliasLengthLimiter and DefaultSchemaQualifier call.</summary>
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

		/// <summary>The same without CROSS APPLY and PIVOT (DefaultSchemaQualifier).</summary>
		public SqlTable(string catalog, string schema, string name, string alias, SqlJoin join, SqlTable nestedJoin, SqlQueryStatement query, SqlTableValues tableValueFunction) : this(catalog, schema, name, alias, join, nestedJoin, query, tableValueFunction, null, null)
		{
		}

		/// <summary>A named table with the join that follows it (DefaultSchemaQualifier too).</summary>
		public SqlTable(string catalog, string schema, string name, string alias, SqlJoin join) : this(catalog, schema, name, alias, join, null, null, null, null, null)
		{
		}
	}
}
