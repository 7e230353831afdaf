namespace SqlFunctions
{
	internal sealed partial class ByteCodec
	{
		public static byte[] b(byte[] data) { return CopyOf(data); }

		// The names that the script keywords and the markup parser use.
		public static char c(TextBuilder text, int index) { return CharAt(text, index); }

		public static string u(TextBuilder text, int start) { return SubstringFrom(text, start); }

		public static byte[] d(byte[] data, int offset, int count) { return CopyRange(data, offset, count); }

		/// <summary>Text as the UTF-8 bytes that a response writes.</summary>
		public static byte[] v(string text) { return StringUtil2.QJ(text); }
	}
}
