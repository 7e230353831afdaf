using System;
using System.Text;
namespace DataAccess
{
	/// <summary>
	/// Base for code-page encodings driven by lookup tables; derived classes allocate the arrays in
	/// LoadTables.
	/// </summary>
	internal abstract class TableEncoding : System.Text.Encoding
	{		
		/// <summary>Code page number of this encoding.</summary>
		internal new readonly int CodePage;
		
		/// <summary>String mapping each single byte to its Unicode character.</summary>
		internal readonly System.String DecodeMap;
		
		/// <summary>Strings mapping the trail bytes of each lead byte to Unicode characters.</summary>
		internal readonly System.String[] EncodeMap;
		
		/// <summary>String of extra (byte value, char) pairs appended to the encode tables.</summary>
		internal readonly System.String ExtraMap;
		
		/// <summary>Trail-byte tables per lead byte.</summary>
		internal char[][] DecodeRows;
		
		/// <summary>Single byte to char table.</summary>
		internal char[] ByteToChar;
		
		/// <summary>Set once the decode tables have been built.</summary>
		private bool rowsBuilt;
		
		/// <summary>char to byte mappings</summary>
		internal char[] EncodeIndex;
		
		/// <summary>Block offsets into the char to byte mappings, per high byte of the char.</summary>
		internal char[] PageIndex;
		
		/// <summary>Set once the encode tables have been built.</summary>
		protected internal bool TablesBuilt;
		/// <summary>Bytes written for a character that cannot be mapped.</summary>
		private byte[] fallbackBytes = new byte[]{(byte) ('B'), (byte) ('o')};
		/// <summary>
		/// Trail bytes outside 0x40..0xFE are never paired with a lead byte.
		/// </summary>
		private int minTrailByte = 64, maxTrailByte = 0xFE;
		/// <summary>Allocates the class specific mapping tables. Each derived class has to override this method.</summary>
		protected internal abstract void LoadTables();
		
		public TableEncoding(int codePage, System.String tableName, System.String decodeMap, System.String[] encodeMap, System.String extraMap)
		{
			this.CodePage = codePage;
			DecodeMap = decodeMap;
			EncodeMap = encodeMap;
			ExtraMap = extraMap;
			this.Initialize();
		}
		
		/// <summary>Builds all mapping tables.</summary>
		private void  Initialize()
		{
			// LoadTables must allocate DecodeRows, EncodeIndex and PageIndex first; both builders
			// lock on those arrays and fill them.
			this.LoadTables();
			
			rowsBuilt = false;
			TablesBuilt = false;
			
			this.EnsureDecodeRows();
			
			EnsureEncodeTables();
		}
		
		/// <summary>Method to get the byte count based on input character array</summary>
		public  override int GetByteCount(char[] chars, int index, int count)
		{
			// Counting runs the full conversion with a null output array, so counts always match
			// what GetBytes writes.
			return GetBytes(chars, index, count, (byte[]) null, 0);
		}
		
		/// <summary>Converts characters to bytes. The byte array may be null, in which case only the count is returned.
		/// A surrogate pair that cannot be mapped is replaced as a single character.
		/// </summary>
		public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			int bytePos = byteIndex;
			int end = charIndex + charCount;
			while (charIndex < end)
			{
				char ch = chars[charIndex++];
				
				int code = EncodeChar(ch);
				
				// check if char was unmappable
				if (code == DbcsTables.UnmappedChar)
				{
					// fall back
					if (DbcsTables.IsHighSurrogate(ch) && charIndex < end && DbcsTables.IsLowSurrogate(chars[charIndex]))
						charIndex++;
					SetByte(bytes, bytePos++, this.fallbackBytes[0]);
					if (this.fallbackBytes.Length > 1)
						SetByte(bytes, bytePos++, this.fallbackBytes[1]);
					continue;
				}
				// Codes above 0xFF come from double-byte rows and are written lead byte first.
				if (code > DbcsTables.MaxSingleByte)
				{
					SetByte(bytes, bytePos++, (byte) (code >> 8));
					SetByte(bytes, bytePos++, (byte) (code & 0x00ff));
				}
				else
				{
					SetByte(bytes, bytePos++, (byte) (code & 0x00ff));
				}
			}
			return bytePos - byteIndex;
		}
		
		// bytes can be null
		private void  SetByte(byte[] bytes, int index, byte value)
		{
			if (bytes != null)
				bytes[index] = value;
		}
		
		/// <summary>Method to get the character count based on input byte count</summary>
		public  override int GetCharCount(byte[] bytes, int index, int count)
		{
			return GetChars(bytes, index, count, (char[]) null, 0);
		}
		
		/// <summary>Converts bytes to characters. The char array may be null, in which case only the count is returned.</summary>
		public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
		{
			int charPos = charIndex;
			int end = byteIndex + byteCount;
			char replacement = DbcsTables.UnmappedChar;
			while (byteIndex < end)
			{
				int lead = ((int) bytes[byteIndex++]) & 0xFF;

                char ch = ByteToChar[lead];
                if (ch == DbcsTables.UnusedChar)
                {
                    // A lead byte at the very end of input has no trail and decodes to the
                    // replacement char.
                    if (byteIndex < end)
                    {
                        int trail = (bytes[byteIndex++]) & 0xFF;
                        if (trail < this.minTrailByte || trail > this.maxTrailByte || ((ch = DecodeRows[lead][trail - this.minTrailByte]) == DbcsTables.UnusedChar))
                        {
                            // give the trail byte back so it is decoded on its own
                            if ((DecodeRows[lead] == DbcsTables.UnmappedRow) || (DecodeRows[trail] != DbcsTables.UnmappedRow) || (DecodeChar(trail) != DbcsTables.UnusedChar))
                                byteIndex--;
                        }
                    }
                    if (ch == DbcsTables.UnusedChar)
						ch = replacement;
                }
                SetChar(chars, charPos++, ch);
            }
			return charPos - charIndex;
		}
		
		// chars can be null
		private void  SetChar(char[] chars, int index, char value)
		{
			if (chars != null)
				chars[index] = value;
		}
		
		/// <summary>Returns at most two bytes per character.</summary>
		public  override int GetMaxByteCount(int charCount)
		{
			// Two bytes per char, which also covers the two-byte fallback.
			return (charCount << 1);
		}
		
		/// <summary>Returns at most one character per byte.</summary>
		public override int GetMaxCharCount(int byteCount)
		{
			// A one-byte-per-char count covers the worst case, since a double-byte sequence yields
			// one char.
			return byteCount;
		}
		
		/// <summary>Returns the byte value for the given char.</summary>
		public int EncodeChar(char value)
		{
			return EncodeIndex[(PageIndex[value >> 8]) + (value & 0xff)];
		}
		
		/// <summary>Returns the char value for the given single byte.</summary>
		public char DecodeChar(int value)
		{
			return ByteToChar[value];
		}
		
		// performs late initialization of the decode tables
		internal void EnsureDecodeRows()
		{
			if (!rowsBuilt)
			{
				// Double-checked locking: the flag is checked again under the lock so the tables
				// are built only once.
				lock (DecodeRows)
				{
					if (!rowsBuilt)
					{
						for (int f = 0; f < EncodeMap.Length; f++)
						{
							if (EncodeMap[f] == null)
								DecodeRows[f] = DbcsTables.UnmappedRow;
							else
								DecodeRows[f] = EncodeMap[f].ToCharArray();
						}
						ByteToChar = DecodeMap.ToCharArray();
						rowsBuilt = true;
					}
				}
			}
		}
		
		// performs late initialization of the encode tables
		protected internal virtual void  EnsureEncodeTables()
		{
			if (!TablesBuilt)
			{
				lock (EncodeIndex)
				{
					if (!TablesBuilt)
					{
						// The trail range 64..0xFE is passed as literals and must match
						// minTrailByte and maxTrailByte.
						DbcsTables.BuildEncodeTable(EncodeMap, DecodeMap, null, ExtraMap, 64, 0xFE, EncodeIndex, PageIndex);
						TablesBuilt = true;
					}
				}
			}
		}
	}
}
