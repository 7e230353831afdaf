namespace DataAccess
{
	internal static partial class StringUtil
	{
		// GoogleAnalyticsConnection stores SetConnectionProperty's names and the builder's undocumented ones under the name
		// that SyncStore.Attach stores the documented ones under (aw); 087's and 090's twins normalize both with one helper.
		public static string ToPropertyName(string a) { return aw(a); }

		public static string ToUndocumentedPropertyName(string a) { return aw(a); }
	}
}
