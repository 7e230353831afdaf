namespace DataAccess
{
	internal static partial class StringUtil2
	{
		/// <summary>E(text, separators, trim, keepEmpty): the text split at any one character of separators, following
		/// its readable twin, 087's StringHelper.Split(text, separators, trim, keepEmpty) (EvdeFen.Sql, internal there), which
		/// its callers here call the same way (the TLS group lists at ",", trimmed, no empty pieces; SftpFileSystem an IPv6
		/// address at ":" with its empty groups kept). Null or empty text gives none; a trailing separator gives no last empty
		/// piece. Unlike the twin, trim also trims the last piece ("a, b" gives "a" and "b").</summary>
		public static string[] E(string text, string separators, bool trim, bool keepEmpty)
		{
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			if (text == null || text.Length == 0)
			{
				return parts.ToArray();
			}
			int start = 0;
			for (int pos = 0; pos <= text.Length; pos++)
			{
				bool last = pos == text.Length;
				if (!last && separators.IndexOf(text[pos]) < 0)
				{
					continue;
				}
				if (last && start >= text.Length)
				{
					break;
				}
				int begin = start;
				int end = pos;
				if (trim)
				{
					while (begin < end && char.IsWhiteSpace(text[begin])) begin++;
					while (end > begin && char.IsWhiteSpace(text[end - 1])) end--;
				}
				if (begin != end || keepEmpty)
				{
					parts.Add(text.Substring(begin, end - begin));
				}
				start = pos + 1;
			}
			return parts.ToArray();
		}

		/// <summary>M(text, separators, trim): the same split without empty pieces, as the twin's three-argument Split (its 36
		/// callers here all trim: setting lists at ";" or ",", file masks, ranges, lines at "\r\n").</summary>
		public static string[] M(string text, string separators, bool trim) { return E(text, separators, trim, false); }

		/// <summary>xR(bytes): the bytes as text one character a byte (Latin-1, xh), read from its 33 callers: most turn the
		/// protocol components' receive buffers, PEM blocks and Base64 or hex output into text, the inverse of
		/// stringToByteArray, which keeps any byte (a JWT payload read through it keeps non-ASCII UTF-8 as its bytes).</summary>
		public static string xR(byte[] data) { return xh(data); }
	}
}
