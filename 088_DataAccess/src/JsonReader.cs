/*
 * Subclasses TextFilterBase; ProcessText passes the text to base R and then calls base J.
 */
namespace DataAccess
{
	internal class JsonReader : TextFilterBase
	{
		public JsonReader() : this(null)
		{
		}

		public JsonReader(ITextFilterOptions options) : base((TextFilterSettings)options)
		{
		}

		public void ProcessText(string text)
		{
			base.R(text);
			base.J();
		}
	}
}
