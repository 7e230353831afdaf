namespace SqlFunctions
{
	/// <summary>Byte and text helpers of the transfer and security layers, from their callers.</summary>
	internal static class ByteUtility
	{
		/// <summary>Whether two texts are equal (both null counts as equal).</summary>
		public static bool TextEquals(string a, string b)
		{
			return string.Equals(a, b, System.StringComparison.Ordinal);
		}

		/// <summary>The ASCII bytes of a label or marker ("key", "-----BEGIN CMS-----").</summary>
		public static byte[] vL(string text)
		{
			return System.Text.Encoding.ASCII.GetBytes(text);
		}
	}
}
