using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// Text and bytes of the script engine (its twin in 087 is ByteCodec): text to UTF-8 bytes and back, a copy of
	/// a byte array, and names compared without case.
	/// </summary>
	internal static class StreamFactory
	{
		/// <summary>The UTF-8 bytes of the text.</summary>
		public static byte[] q(string text) { return Encoding.UTF8.GetBytes(text); }

		/// <summary>The text of UTF-8 bytes.</summary>
		public static string i(byte[] bytes) { return Encoding.UTF8.GetString(bytes, 0, bytes.Length); }

		public static string S(byte[] bytes) { return i(bytes); }

		/// <summary>The text of count UTF-8 bytes from offset.</summary>
		public static string i(byte[] bytes, int offset, int count) { return Encoding.UTF8.GetString(bytes, offset, count); }

		/// <summary>A copy of the bytes (empty for null).</summary>
		public static byte[] H(byte[] bytes) { return bytes == null ? new byte[0] : (byte[])bytes.Clone(); }

		/// <summary>Whether two names are the same, without case.</summary>
		public static bool i(string a, string b) { return string.Compare(a, b, System.StringComparison.OrdinalIgnoreCase) == 0; }
	}
}
