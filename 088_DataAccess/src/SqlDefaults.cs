namespace DataAccess
{
	/// <summary>
	/// DefaultKey: the alias GoogleAnalyticsCommand gives a reader whose statement resolves no table; 087's twin ConnectCommand
	/// takes DataTypeSizing.DefaultAlias and 090's RESTCommand SchemaBuilder.SchemaTableName ("SchemaTable") there.
	/// </summary>
	internal static class SqlDefaults
	{
		public static readonly string DefaultKey = "SchemaTable";
	}
}
