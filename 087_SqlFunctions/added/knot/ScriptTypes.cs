namespace SqlFunctions
{
	/// <summary>A compiled body of a script keyword (exec, finally, the enumeration's children, first and last parts).</summary>
	internal delegate void SectionDelegate(RequestContext context);

	/// <summary>A compiled catch of a try keyword: true when it handled the error.</summary>
	internal delegate bool ExceptionDelegate(ProviderException error, RequestContext context);

	/// <summary>Which kind of script serves a table: the answer of SqlMetadataHelpers.ResolveTableAccess. The schema
	/// generators skip a table whose own script exists (SUCCESS, which SchemaConnection reads as 2).</summary>
	internal enum ProbeResult
	{
		DataScript = 0,
		ColumnsScript = 1,
		TableScript = 2,
		SUCCESS = TableScript
	}

	/// <summary>What a parameter rewriter is reading: nothing yet, a column, a condition or a parameter.</summary>
	internal enum RewriteState
	{
		None,
		Column,
		Condition,
		Parameter
	}
}
