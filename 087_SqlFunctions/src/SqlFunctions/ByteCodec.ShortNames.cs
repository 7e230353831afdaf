namespace SqlFunctions
{
	/// <summary>ByteCodec's short names that the markup parser, the feed readers and the script keywords call, each mapped
	/// to the readable member of ByteCodec.cs that does that work: r the text of a range of bytes (DecodeString), i the text
	/// of bytes (GetString), X the bytes of a text (GetBytes), j the text between two places of a buffer (Substring),
	/// b the rest of a text from a place (SubstringFrom: "#x41" from 2 gives "41").</summary>
	internal sealed partial class ByteCodec
	{
		/// <summary>Two names compared without case (EqualsIgnoreCase, ByteCodec's only member of two texts giving a flag), as
		/// NameValuePair2.MatchesName compares its name.</summary>
		public static bool j(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static string r(byte[] buffer, int offset, int length) { return DecodeString(buffer, offset, length); }

		public static string i(byte[] buffer) { return GetString(buffer); }

		public static byte[] X(string text) { return GetBytes(text); }

		public static string j(TextBuilder text, int start, int end) { return Substring(text, start, end); }

		public static string b(string text, int start) { return SubstringFrom(text, start); }
	}
}
