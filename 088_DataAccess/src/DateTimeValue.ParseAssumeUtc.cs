namespace DataAccess
{
	internal partial class DateTimeValue
	{
		// 087's DateValue.ParseAssumeUtc(text, forceLocal): the fallback parsers with the invariant culture (BoundaryAdjuster's inclusive date bounds, as 087's InclusiveBoundRewriter)
		public static DateTimeValue Y(string text, bool forceLocal) { return Y().a(text, forceLocal, System.Globalization.CultureInfo.InvariantCulture); }
	}
}
