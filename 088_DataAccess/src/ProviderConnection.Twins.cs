namespace DataAccess
{
	/// <summary>ProviderConnection's members under the short names QueryExecutionBase and the statements of
	/// System.Data.EvdeFen.GoogleAnalytics.StatementHandlers.cs call, each read at the same call of 087's twin (zJD.cs, Statement.cs) on
	/// ProviderConnection2, whose readable member has the same role here.</summary>
	partial class ProviderConnection
	{
		// zJD's BeforeBind: Connection.IsOpen().
		public bool Y() => IsOpen();

		// Statement's SCOPE_IDENTITY check: Connection.Ml(), GetFunctionResolver(null).
		public EvdeFen.Sql.IFunctionResolver HI() => GetFunctionResolver(null);

		// Statement's template "location": Connection.vh(), the location.
		public string iJ() => GetLocationPath();

		// Statement's table made by a template: Connection.JI, RegisterAlias, whose twin here (same defaults, same loader) is SetCredentials.
		public void XI(string catalog, string schema, string table) => SetCredentials(catalog, schema, table);

		// Statement's ColumnValueConverter(xS, xC): the client-culture converter that renders (GetLogSink) and the data one that parses (GetTraceSink).
		public CoreTypeConverter ry() => GetLogSink();

		public CoreTypeConverter rN() => GetTraceSink();

		// Statement's columns of a table read with the given flags: Connection.T, QueryColumns; here GetColumnInfos, the one member of that form.
		public EvdeFen.Sql.ColumnInfo[] D(string catalog, string schema, string table, ExecFlags flags) => GetColumnInfos(catalog, schema, table, flags);

		// ExtraInfoFormatter's resolver over the connection's: 089's twin (CatalogQuerySource) takes CloneFunctionResolver(), the
		// body of CreateFunctionResolver here.
		public SqlFunctionResolver iU() => CreateFunctionResolver();
	}
}
