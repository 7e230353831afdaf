namespace DataAccess
{
	internal partial class LookupCache
	{
		// DataAccess.10 takes the section named after the schema ("GoogleAnalytics" by default), as GetAnalyticsSection does: GetSection.
		public static LookupCache g(string name) => GetSection(name);
	}
}
