namespace DataAccess
{
	/// <summary>
	/// The names of the GetSchema collections that GoogleAnalyticsConnection.GetSchema() and GoogleAnalyticsCommand's
	/// procedure parameters ask for; 087's twin SchemaCollections (the ADO.NET common name and the provider's own).
	/// </summary>
	internal static class SchemaCollectionNames
	{
		public static readonly string MetaDataCollections = System.Data.Common.DbMetaDataCollectionNames.MetaDataCollections;
		public static readonly string ProcedureParameters = "ProcedureParameters";
	}
}
