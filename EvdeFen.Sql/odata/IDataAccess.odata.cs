namespace EvdeFen.Sql
{
	/// <summary>
	/// The later form of IDataAccess that the OData driver (089) implements and calls: the columns
	/// of a table with a column filter, and the functions of the source with their parameters. A
	/// data access that has only the three-argument GetColumns answers through it.
	/// </summary>
	public partial interface IDataAccess
	{
		/// <summary>The columns of a table, only the named one when column is given.</summary>
		ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			ColumnInfo[] columns = GetColumns(catalog, schema, table);
			if (column == null || columns == null)
				return columns;
			return System.Array.FindAll(columns, c => string.Equals(c.GetColumnName(), column, System.StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A source without functions of its own has none.</summary>
		SpInfo[] GetFunctions(string catalog, string schema, string function)
		{
			return new SpInfo[0];
		}

		SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
		{
			return new SpParameterInfo[0];
		}
	}
}
