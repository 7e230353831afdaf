namespace DataAccess
{
	internal static partial class StringUtil
	{
		// ToStringValue: AnalyticsRequestBuilder.GetOffset gives its int offset as text (ay, the invariant form).
		public static string ToStringValue(int a) { return ay(a); }

		// SplitOn: AnalyticsRequestBuilder keys a filter by its text before the first '=' (element 0 of the split).
		public static string[] SplitOn(string a, char c) { return a.Split(c); }
	}
}
