namespace OAuthClient
{
	/// <summary>
	/// The tables of a double-byte encoding (MultiByteEncoding), like 087's readable twin EncodingTables
	/// (src/SqlFunctions/JavaCollections.cs: IsHighSurrogate, IsLowSurrogate, Table, MaxIndex, BuildEncodeTable): D and u
	/// tell a surrogate pair's halves, c is the decode row of a lead byte without one (every trail byte without a
	/// character, k), kgt the highest single-byte code (a code above it is written as two bytes after a shift-out), and
	/// a fills the two-level table that maps a character back to its code: rowIndex (zeroed: 0 marks a row without a
	/// block, block 0 stays all h) by the character's high byte gives the start of a 256-slot block of encodeMap; the
	/// single-byte characters give their byte, the rows (lead byte i, trail bytes first..last) give (i &lt;&lt; 8) | trail;
	/// the (code, character) pairs of removed are taken out before, the (code, character) pairs of extra put in last.
	/// </summary>
	internal static partial class EncodingTables
	{
		public const int kgt = 255;

		public static readonly char[] c = NewRow();

		private static char[] NewRow()
		{
			char[] row = new char[256];
			System.Array.Fill(row, k);
			return row;
		}

		public static bool D(char value) { return char.IsHighSurrogate(value); }

		public static bool u(char value) { return char.IsLowSurrogate(value); }

		internal static void a(string[] rows, string singleByte, string removed, string extra, int first, int last, char[] encodeMap, char[] rowIndex)
		{
			System.Array.Fill(encodeMap, h);
			int next = 256;
			char[][] rowChars = new char[rows.Length][];
			for (int i = 0; i < rows.Length; i++)
			{
				rowChars[i] = rows[i] == null ? null : rows[i].ToCharArray();
			}
			char[] singleChars = singleByte == null ? null : singleByte.ToCharArray();
			for (int position = 0; removed != null && position + 1 < removed.Length; position += 2)
			{
				char code = removed[position];
				char ch = removed[position + 1];
				if (code < 256 && singleChars != null)
				{
					if (singleChars[code] == ch)
					{
						singleChars[code] = k;
					}
				}
				else if (rowChars[code >> 8] != null && rowChars[code >> 8][(code & 255) - first] == ch)
				{
					rowChars[code >> 8][(code & 255) - first] = k;
				}
			}
			for (int i = 0; singleChars != null && i < singleChars.Length; i++)
			{
				if (singleChars[i] != k)
				{
					next = Put2(singleChars[i], (char)i, encodeMap, rowIndex, next);
				}
			}
			for (int i = 0; i < rowChars.Length; i++)
			{
				for (int code = first; rowChars[i] != null && code <= last; code++)
				{
					if (rowChars[i][code - first] != k)
					{
						next = Put2(rowChars[i][code - first], (char)((i << 8) | code), encodeMap, rowIndex, next);
					}
				}
			}
			for (int position = 0; extra != null && position + 1 < extra.Length; position += 2)
			{
				next = Put2(extra[position + 1], extra[position], encodeMap, rowIndex, next);
			}
		}

		private static int Put2(char ch, char value, char[] encodeMap, char[] rowIndex, int next)
		{
			if (rowIndex[ch >> 8] == 0)
			{
				rowIndex[ch >> 8] = (char)next;
				next += 256;
			}
			encodeMap[rowIndex[ch >> 8] + (ch & 255)] = value;
			return next;
		}
	}
}
