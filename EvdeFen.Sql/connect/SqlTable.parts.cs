namespace EvdeFen.Sql
{
	public partial class SqlTable
	{
		/// <summary>A nested join under an alias, the alias first (TableMatcher's order).</summary>
		public SqlTable(string alias, SqlTable nestedJoin) : this(nestedJoin, alias)
		{
		}

		/// <summary>A table with every part given, as the drivers' rewriters copy one with one part changed: the name
		/// parts and alias, the join that follows it, the nested join or query it stands for, the values of a
		/// table-valued function, CROSS APPLY and PIVOT (null for a part it does not have).</summary>
		public SqlTable(string catalog, string schema, string name, string alias, SqlJoin join, SqlTable nestedJoin, SqlQueryStatement query, SqlTableValues tableValueFunction, SqlCrossApply crossApply, SqlPIVOT pivot) : this(catalog, schema, name, alias)
		{
			this.nestedJoin = nestedJoin;
			this.query = query;
			SetJoin(join);
			SetCrossApply(crossApply);
			SetPivot(pivot);
			SetFunctionValueTable(tableValueFunction != null);
			SetTableValueFunction(tableValueFunction);
		}

		/// <summary>The same with the name parts as GetParts gives them (catalog, schema, name); the name given
		/// stands for the last part.</summary>
		public SqlTable(string[] parts, string name, string alias, SqlJoin join, SqlTable nestedJoin, SqlQueryStatement query, SqlTableValues tableValueFunction, SqlCrossApply crossApply, SqlPIVOT pivot) : this(parts != null && parts.Length > 2 ? parts[parts.Length - 3] : null, parts != null && parts.Length > 1 ? parts[parts.Length - 2] : null, name, alias, join, nestedJoin, query, tableValueFunction, crossApply, pivot)
		{
		}
	
}
}
