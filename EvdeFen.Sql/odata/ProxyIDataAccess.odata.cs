namespace EvdeFen.Sql
{
	/// <summary>The later IDataAccess members (089), passed to the next layer like the others.</summary>
	public abstract partial class ProxyIDataAccess
	{
		public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			if (_next != null)
				return _next.GetColumns(catalog, schema, table, column);
			return new ColumnInfo[0];
		}

		public virtual SpInfo[] GetFunctions(string catalog, string schema, string function)
		{
			if (_next != null)
				return _next.GetFunctions(catalog, schema, function);
			return new SpInfo[0];
		}

		public virtual SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
		{
			if (_next != null)
				return _next.GetFunctionParameters(catalog, schema, function);
			return new SpParameterInfo[0];
		}
	}
}
