namespace OAuthClient
{
	/// <summary>
	/// The tables of a single-byte encoding (SingleByteEncoding, Jis0201Encoding), like 087's readable twin
	/// EncodingTables.BuildDecodeTable (src/SqlFunctions/JavaCollections.cs): j fills the two-level table that maps a
	/// character back to its byte: rowIndex, by the character's high byte, gives the start of a 256-slot block of
	/// encodeMap, handed out in order of first use; each byte of the decode table (held from byte -128, so code i is
	/// byte i - 128 wrapped) is stored with its top bit flipped, then the (byte, character) pairs of the extra mappings.
	/// k is the decode table's mark of a byte without a character (U+FFFD, as Jis0201Encoding's table holds it), h the
	/// mark of a row or character without a byte (U+FFFD too: never a byte nor a block start).
	/// </summary>
	internal static partial class EncodingTables
	{
		public const char k = '\uFFFD';

		public const char h = '\uFFFD';

		internal static void j(char[] decodeTable, char[] extraMappings, char[] encodeMap, char[] rowIndex)
		{
			System.Array.Fill(rowIndex, h);
			System.Array.Fill(encodeMap, h);
			int next = 0;
			for (int code = 0; code < decodeTable.Length; code++)
			{
				if (decodeTable[code] != k)
				{
					next = Put(decodeTable[code], (char)(code >= 128 ? code - 128 : code + 128), encodeMap, rowIndex, next);
				}
			}
			for (int position = 0; extraMappings != null && position + 1 < extraMappings.Length; position += 2)
			{
				next = Put(extraMappings[position + 1], extraMappings[position], encodeMap, rowIndex, next);
			}
		}

		private static int Put(char ch, char value, char[] encodeMap, char[] rowIndex, int next)
		{
			if (rowIndex[ch >> 8] == h)
			{
				rowIndex[ch >> 8] = (char)next;
				next += 256;
			}
			encodeMap[rowIndex[ch >> 8] + (ch & 255)] = value;
			return next;
		}
	}
}
