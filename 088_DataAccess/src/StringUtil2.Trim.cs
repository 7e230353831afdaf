namespace DataAccess
{
	internal static partial class StringUtil2
	{
		// the text without its outer blanks, "" for null (DavRequest's URL setter, ImapClient's header block before its split
		// into lines; as T, which only maps null to "")
		public static string b(string text) { return text == null ? "" : text.Trim(); }
	}
}
