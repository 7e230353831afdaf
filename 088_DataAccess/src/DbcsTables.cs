using System;
namespace DataAccess
{
	
	/// <summary>Helpers that build the mapping tables used by table-driven encodings.</summary>
	internal class DbcsTables
	{
		
		/// <summary>Row used where no trail-byte table exists; every entry is '\uFFFD'.</summary>
		public static char[] UnmappedRow = new char[256];
		
		/// <summary>Treated as undefined in the arrays. Contains char '\uFFFD'</summary>
		public static char UnmappedChar = (char) (0xFFFD);
		
		/// <summary>Treated as unmappable character in the mapping arrays. Contains char '\uFFFD'</summary>
		public static char UnusedChar = (char) (0xFFFD);
		
		/// <summary>The largest value encoded as a single byte.</summary>
		public static int MaxSingleByte = 0xff;
		
		static DbcsTables()
		{
			// The static constructor fills the shared row before any table code can reference it.
			DbcsTables.Fill(UnmappedRow, UnmappedChar);
		}
		
		/// <summary>Returns true if character value is a high surrogate</summary>
		public static bool IsHighSurrogate(char value)
		{
			return value >= (char) (0xD800) && value < (char) (0xDC00);
		}
		
		/// <summary>Returns true if character value is a low surrogate</summary>
		public static bool IsLowSurrogate(char value)
		{
			return value >= (char) (0xDC00) && value < (char) (0xE000);
		}
		
		/// <summary>Builds the char-to-byte table from a byte-to-char table and extra (byte, char) pairs.</summary>
		internal static void BuildReverseTable(char[] byteToChar, char[] extraPairs, char[] charToByte, char[] pageIndex)
		{   
			Fill(pageIndex, UnmappedChar);
			Fill(charToByte, UnmappedChar);
			
			int nextBlock = 0;
			for (int pos = 0; pos < byteToChar.Length; pos++)
			{
				char ch = byteToChar[pos];
				
				// Skip if undefined
				if (ch == UnusedChar)
					continue;
				
				// The high byte of the char selects a 256-entry block; blocks are allocated in
				// order as pages appear.
				int slot = ch >> 8; // index into pageIndex
				
				// Allocate a new block of 256 entries if this page is not used yet
				if (pageIndex[slot] == UnmappedChar)
				{
					pageIndex[slot] = (char) (nextBlock);
					nextBlock += 0x100;
				}
				
				// Get index into charToByte
				slot = pageIndex[slot] + (ch & 0xFF);
				
				// Stores the byte with its top bit flipped: position 0 maps to 0x80 and 0x80 maps
				// to 0.
				charToByte[slot] = (char) (pos >= 128?pos - 128:pos + 128);
			}
			
			// Add extra pairs (byte value, char)
			if (extraPairs != null)
			{
				for (int pos = 0; pos < extraPairs.Length; )
				{
					// Pairs are (byte value, char); an odd-length array reads past its end.
					char mapped = extraPairs[pos++];
					
					char ch = extraPairs[pos++];
					int slot = ch >> 8; // index into pageIndex
					
					if (pageIndex[slot] == UnmappedChar)
					{
						// Not used, so we need a new block
						pageIndex[slot] = (char) (nextBlock);
						nextBlock += 0x100;
					}
					
					// Get index into charToByte
					slot = pageIndex[slot] + (ch & 0xFF);
					charToByte[slot] = (char) (mapped);
				}
			}
		}
		
		/// <summary>Builds the char-to-byte encode table from the lead-byte rows, the single-byte map, removed pairs and extra pairs.</summary>
		internal static void BuildEncodeTable(System.String[] rows, System.String singleByteMap, System.String removedPairs, System.String extraPairs, int minTrail, int maxTrail, char[] encodeTable, char[] pageIndex)
		{   
			Fill(encodeTable, UnmappedChar);
			
			// Offset 0 is used as the 'no block' marker in pageIndex, so blocks start at 256 and
			// chars with unused pages resolve to the all-unmapped first block.
			int nextBlock = 0x100;
			char[][] rowChars = new char[rows.Length][];
			char[] singleBytes = null;
			if (singleByteMap != null)
				singleBytes = singleByteMap.ToCharArray();
			for (int n = 0; n < rows.Length; n++)
			{
				if (rows[n] != null)
					rowChars[n] = rows[n].ToCharArray();
			}
			
			// Mark each listed (byte, char) pair as undefined
			if (removedPairs != null)
			{
				for (int pos = 0; pos < removedPairs.Length; )
				{
					char code = removedPairs[pos++];
					char expected = removedPairs[pos++];
					
					// Codes below 256 refer to the single-byte map; others are lead<<8|trail into
					// the rows.
					if (code < 256 && singleBytes != null)
					{
						// A pair is removed only if the current mapping matches the expected char.
						if (singleBytes[(int) code] == expected)
						{
							singleBytes[(int) code] = UnusedChar;
						}
					}
					else if (rowChars[code >> 8][(code & 255) - minTrail] == expected)
					{
						rowChars[code >> 8][(code & 255) - minTrail] = UnusedChar;
					}
				}
			}
			
			// Map single-byte characters
			if (singleBytes != null)
			{
				for (int b = 0; b < singleBytes.Length; b++)
				{
					char ch = singleBytes[b];
					
					// check if it is undefined
					if (ch == UnusedChar)
						continue;
					
					int index = pageIndex[ch >> 8]; // look up
					if (index == 0)
					{
						// start at 256 so an allocated block is never 0
						index = nextBlock;
						nextBlock += 256;
						pageIndex[ch >> 8] = (char) (index);
					}
					// Single-byte mappings store the byte value itself, always at most 0xFF.
					encodeTable[index + (ch & 255)] = (char) (b);
				}
			}
			// Map double-byte characters
			for (int lead = 0; lead < rows.Length; lead++)
			{
				char[] row = rowChars[lead];
				if (row == null)
					continue;
				
				// Trail positions are offset by minTrail, so trail 0x40 is row index 0 when
				// minTrail is 64.
				for (int trail = minTrail; trail <= maxTrail; trail++)
				{
					char ch = row[trail - minTrail];
					
					// check if it is undefined
					if (ch == UnusedChar)
						continue;
					
					int index = pageIndex[ch >> 8]; // look up
					if (index == 0)
					{
						// start at 256 so an allocated block is never 0
						index = nextBlock;
						nextBlock += 256;
						pageIndex[ch >> 8] = (char) (index);
					}
					// Lead 0x81 with trail 0x40 stores 0x8140; values above 0xFF later encode as
					// two bytes.
					encodeTable[index + (ch & 255)] = (char) ((lead << 8) | trail);
				}
			}
			
			// Add extra pairs (byte value, char)
			if (extraPairs != null)
			{
				// Extra pairs run last and overwrite any mapping already stored for that char.
				for (int pos = 0; pos < extraPairs.Length;)
				{
					char mapped = extraPairs[pos++];
					
					char ch = extraPairs[pos++];
					int slot = ch >> 8;
					if (pageIndex[slot] == 0)
					{
						pageIndex[slot] = (char) nextBlock;
						nextBlock += 256;
					}
					
					slot = pageIndex[slot] + (ch & 0xFF);
					encodeTable[slot] = mapped;
				}
			}
		}
		
		/// <summary>Sets every element of the array to the given value.</summary>
		public static void Fill(char[] array, char value)
		{
			for (int i = 0, length = array.Length; i < length; i++)
				array[i] = value;
		}
	}
}
