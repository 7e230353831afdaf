namespace SqlFunctions
{
	internal sealed partial class ByteCodec
	{
		public static byte[] b(byte[] data) { return CopyOf(data); }

		/// <summary>The Base64 text of bytes (the script's base64 encoding of a text).</summary>
		public static string Q(byte[] data) { return System.Convert.ToBase64String(data); }

		// The names that the script keywords and the markup parser use.
		public static char c(TextBuilder text, int index) { return CharAt(text, index); }

		public static string u(TextBuilder text, int start) { return SubstringFrom(text, start); }

		public static byte[] d(byte[] data, int offset, int count) { return CopyRange(data, offset, count); }

		/// <summary>Text as the UTF-8 bytes that a response writes.</summary>
		public static byte[] v(string text) { return StringUtil2.QJ(text); }
	}
}
