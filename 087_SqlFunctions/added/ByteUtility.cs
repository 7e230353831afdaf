namespace SqlFunctions
{
	/// <summary>Byte and text helpers of the transfer and security layers, from their callers.</summary>
	internal static partial class ByteUtility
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

		/// <summary>A copy of a byte array (CertificateAttributes keeps its payload apart from the caller's array); null stays null.</summary>
		public static byte[] Copy(byte[] value)
		{
			return value == null ? null : (byte[])value.Clone();
		}

		/// <summary>Whether a text is null or empty (JsonPathCursor tests a path so before reading its first character).</summary>
		public static bool vp(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		/// <summary>The text from begin to end, end excluded (JsonPathCursor cuts a path's segments so: ['a.b'] gives a.b).</summary>
		public static string RR(string text, int begin, int end)
		{
			return text.Substring(begin, end - begin);
		}

		/// <summary>The text from begin to its end.</summary>
		public static string Qs(string text, int begin)
		{
			return text.Substring(begin);
		}

		/// <summary>A copy of count bytes of a byte array from offset (BCryptCipher halves an XTS key so).</summary>
		public static byte[] SubArray(byte[] value, int offset, int count)
		{
			return ByteCodec.CopyRange(value, offset, count);
		}

		/// <summary>The count low bytes of a value written little-endian at offset (an XTS tweak: the data unit number).</summary>
		public static void WriteLong(long value, byte[] buffer, int offset, int count)
		{
			for (int index = 0; index < count; index++)
			{
				buffer[offset + index] = (byte)(value >> (8 * index));
			}
		}
	
		/// <summary>Whether two texts are equal, case ignored (HTTP schemes and header values, HTML element names, TLS scheme names).</summary>
		public static bool QK(string a, string b)
		{
			return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The bytes of a text in the default encoding, UTF-8 (vL gives ASCII, Qm a named encoding).</summary>
		public static byte[] vf(string text)
		{
			return System.Text.Encoding.UTF8.GetBytes(text);
		}
	}
}
