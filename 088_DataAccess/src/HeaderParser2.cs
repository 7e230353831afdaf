namespace DataAccess
{
	internal static partial class HeaderParser2
	{
		// The first header of a name (CommandLine2.Matches, any case), null when there is none: GisbReceipt finds Content-Encoding,
		// drops it once the payload is decompressed (re) and sets Content-Length to the new size.
		public static CommandLine2 U(ObjectList2 headers, string name)
		{
			for (int k = 0; k < headers.Count; k++)
			{
				CommandLine2 header = (CommandLine2)headers[k];
				if (header.Matches(name))
				{
					return header;
				}
			}
			return null;
		}

		// The headers written back as text (FormatHeaders): GisbReceipt's headers after the change.
		public static string M(ObjectList2 headers) { return FormatHeaders(headers); }
	}

	internal partial class CmsMessage
	{
		// The value of a parsed header (HeaderParser2.U), "" when it is missing: As2Sender tests Received-Content-MIC against "",
		// GisbReceipt reads Content-Type, Received-Content-MIC and Original-Message-ID so.
		public static string GetHeaderValue(ObjectList2 headers, string name)
		{
			CommandLine2 header = HeaderParser2.U(headers, name);
			return header == null ? "" : header.GetText();
		}

		public static string S(ObjectList2 headers, string name) { return GetHeaderValue(headers, name); }

		// One "Name: value" line of a header block (HeaderParser2.FormatHeaders' form), nothing for an empty value: As2Sender's
		// BuildMessageHeaders writes Disposition-Notification-To so whether it is set or not, and its options only when it is.
		public static string FormatHeader(string name, string value)
		{
			return string.IsNullOrEmpty(value) ? "" : name + ": " + value + "\r\n";
		}
	}
}
