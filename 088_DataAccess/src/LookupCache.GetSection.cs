namespace DataAccess
{
	internal partial class LookupCache
	{
		// DataAccess.DataAccessBase takes the section named after the schema ("GoogleAnalytics" by default), as GetAnalyticsSection does: GetSection.
		public static LookupCache g(string name) => GetSection(name);
	}
}
