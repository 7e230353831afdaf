namespace DataAccess
{
	internal partial class StringSlicer
	{
		// Slice(buffer, start, end): AnalyticsRequestBuilder trims a ';' off a filter group's buffer, as i/SliceText cut a TextBuffer.
		public static string Slice(TextBuffer a, int d, int e) { return SliceText(a, d, e); }
	}
}
