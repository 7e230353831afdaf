namespace DataAccess
{
	internal static partial class EdiHelper
	{
		// EdiDocumentWriter's out-of-order calls (a segment, loop or TA1 without its transaction or interchange): the writer's
		// state error, EdiException 1010 as its other state errors ("A new segment must be started before ...").
		public static EdiException CreateError(string message) { return new EdiException(1010, message); }

		// EdiDocumentWriter: a segment that neither the transaction loop nor the standard's schema defines, EdiException 1005
		// as EdiTranslator's "No schema.".
		public static EdiException UnknownSegment(string name) { return new EdiException(1005, "Segment " + name + " is not defined in the schema."); }
	}

	internal partial class EdiException
	{
		// EdiDocumentWriter's "An I/O exception has occurred: " + DescribeException(e): the error's message, as EdiTranslator writes J(ex) after its texts.
		public static string DescribeException(System.Exception ex) { return J(ex); }
	}

	internal static partial class StringUtil2
	{
		// EdiXmlWriter's character references ("&#x" + toHexString(ch) + ";"): the character's code in hexadecimal.
		public static string toHexString(int value) { return value.ToString("X", System.Globalization.CultureInfo.InvariantCulture); }

		// EdiXmlWriter: a syntax version that is null, empty or only white space is not set.
		public static bool isBlank(string text) { return string.IsNullOrWhiteSpace(text); }
	}
}
