using System;

namespace ODataProvider
{
	/// <summary> Decodes LZW data in the Unix compress (.Z) format.
	/// </summary>
	internal sealed class LzwDecoder
	{
		/// <summary>
		/// Decompress.
		/// </summary>
		public static void Decode(ByteSink a, ByteSink b, ICommandBase e, long f)
        {
			// The count starts at 1 and reaches 3 once both magic bytes are read; the header byte
			// is not added, so progress runs one byte behind the bytes actually consumed.
			long done = 1;

			// Read Magic 1 and 2
            int c = a.hr();
			if (c < 0){
				throw new ProtocolException(102, "Unable to read magic number");
			}
			done++;

			int fileMagic = ((c & 0xff) << 8);

			c = a.hr();
			if (c < 0){
				throw new ProtocolException(102, "Unable to read magic number");
			}
			// A .Z stream opens with the bytes 0x1F 0x9D; the first is shifted into the high byte
			// so the pair compares as one 16-bit value.
			if (fileMagic + (c & 0xff) != 0x1F9D){
				throw new ProtocolException(102, "Invalid input magic number.");
			}
			done++;

			int buffer = a.hr();
			if (buffer < 0){
				throw new ProtocolException(102, "Unable to read header");
			}

			// Header bit 7 means block mode: code 256 is the clear code, and free codes then start
			// at 257 instead of 256.
			bool end = (buffer & 0x80) > 0;
			// The low five bits give the widest code width; values above 16 are rejected, which
			// keeps the table at most 65536 entries.
			int max_bit = (buffer & 0x1f);

			if (max_bit > 16){
				throw new ProtocolException(102, "Data compressed with " + max_bit + " but can only handle 16.");
			}

			if ((buffer & 0x20) > 0){
				throw new ProtocolException(102, "Header extension bit set");
			}

			if ((buffer & 0x40) > 0){
				throw new ProtocolException(102, "Header bit 6 set");
			}

			int n_bits = 9;
			// Highest code that fits in the current width, 511 for 9 bits; once the next free code
			// passes it, the width grows.
			int m_free_ent = ((1 << n_bits) - 1);
			bool re_init = true;
			byte[] lW = null;

			// One slot per possible code at the widest width, for example 65536 slots for 16 bits;
			// slots below 256 stay empty because those codes stand for their own byte.
			byte[][] e_table = new byte[1<<max_bit][];

			int free_entry = 256;
			if (end){
				free_entry = 257;
			}

			// Reads a variable number of bits at a time.
			LzwBitBuffer fb = new LzwBitBuffer();
			// Runs while a refill is still possible or a full code is buffered, so a short final
			// read still drains every whole code left.
			while (re_init || fb.GetAvailableBits() >= n_bits){
				if (free_entry > m_free_ent && n_bits < max_bit){
					// Move to the next code width
					fb.AlignToCodeWidth(n_bits);
					fb.AlignToByte();
					n_bits++;
					// Doubles the code ceiling: 511 becomes 1023, then 2047, and so on up to the
					// maximum width.
					m_free_ent = ((1 + m_free_ent) * 2) - 1;
				}

                // Refills only once reading has reached the last whole group of code-width bytes,
                // so no code is read from a partly filled buffer.
                if (re_init && fb.HasCodeAligned(n_bits)) {
                    int reads = fb.Fill(a);
					done += reads>0?reads:0;
					// A read of zero or less ends refilling; the loop then stops as soon as fewer
					// than n_bits bits are left.
					re_init = reads > 0;
				}
                if (!re_init && fb.GetAvailableBits() < n_bits){
					break;
				}
				
				// Read the next code
				int tempcode = fb.ReadCode(n_bits);
				// test for clear code
				if (end){
					if (tempcode == 256){
						// After a clear code the rest of its code group is padding and is skipped,
						// the same as on a width change.
						fb.AlignToCodeWidth(n_bits);
						fb.AlignToByte();
						e_table = new byte[1<<max_bit][];
						free_entry = 257;
						n_bits = 9;
						m_free_ent = ((1 << n_bits) - 1);
						lW = null;
						continue;
					}
				}

				// A code may only name an existing entry or the one about to be added.
				if (tempcode > 255 && (tempcode >= e_table.Length || tempcode > free_entry || (tempcode == free_entry && lW == null))){
					throw new ProtocolException(102, "Invalid code in compressed data.");
				}

				byte[] symbol = null;
				if (tempcode > 255 && e_table[tempcode] != null && e_table[tempcode].Length != 0){
					symbol = e_table[tempcode];
				} else {
					if (lW != null && tempcode > 255){
						if (e_table[tempcode] == null || e_table[tempcode].Length == 0){
							// Code not yet in the table: previous string plus its first byte.
							symbol = W(lW, lW[0]);
						}
					}
					if (symbol == null || symbol.Length == 0){
						symbol = new byte[]{(byte) tempcode};
					}
				}

				if (e != null){
					int percent = 0;
					if (f != 0L)
					{
						// Percent is taken from compressed bytes read against total input size; a
						// size of 0 leaves it at 0 and avoids dividing by zero.
						percent = (int) ((100L * done)/(long) f);
					}
					
					e.GM(symbol, "", done, percent);
				}
				if (b != null)
				{
					b.qb(symbol);
				}

				// Build the table; the first 256 entries are the single bytes.
				if (lW != null && free_entry < e_table.Length){
					e_table[free_entry++] = W(lW, symbol[0]);
				}

				lW = symbol;
			}
		}

		private static byte[] W(byte[] a, byte b)
		{
			byte[] res = new byte[a.Length + 1];
			for (int i = 0; i < a.Length; i++){
				res[i] = a[i];
			}
			res[a.Length] = b;
			return res;
		}
	}

	/// <summary>
	/// Bit buffer for reading LZW codes.
	/// </summary>
	internal sealed class LzwBitBuffer
	{
		internal int BitPosition;
		/// <summary>
		/// Number of bytes available in the array.
		/// </summary>
		internal int BytesBuffered;
		
		/// <summary> The buffer.</summary>
		internal byte[] Buffer = new byte[0x10000];

		/// <summary> Drops the consumed bytes and moves the rest to the start of the buffer.
		/// </summary>
		public void AlignToByte()
		{
			// Whole bytes already consumed are dropped, and only the bit offset inside the first
			// remaining byte is kept.
			int i = BitPosition/8;
			BytesBuffered -= i;
			
			Clock2.A(Buffer, i, Buffer, 0, BytesBuffered);

			BitPosition = (BitPosition % 8);
		}

		/// <summary>
		/// Tests whether the bit position has reached the code-aligned end of the buffered data.
		/// </summary>
		public bool HasCodeAligned(int c)
		{
			// Bit position where the last complete group of c bytes ends; for 100 buffered bytes
			// and c = 9 that is 99 bytes, 792 bits.
			int symbol = ((BytesBuffered - (BytesBuffered%c)) << 3);
			return BitPosition >= symbol;
		}

		/// <summary>
		/// Reads bytes from the source into the buffer.
		/// </summary>
		public int Fill(ByteSink r)
		{
			AlignToByte();
			// One byte of the buffer is never filled, so the buffer never fills up completely.
			int x = r.rJ(Buffer, BytesBuffered, Buffer.Length - BytesBuffered - 1);
			if (x <= 0){
				return x;
			}
			BytesBuffered += x;
			return x;
		}

		/// <summary>
		/// How many bits do we have available?
		/// </summary>
		public int GetAvailableBits()
		{
			// Unread bits: for 10 bytes buffered and BitPosition 13, (10 - 1) * 8 - 5 = 67.
			return ((this.BytesBuffered - (this.BitPosition / 8)) * 8) - (this.BitPosition % 8);
		}

		/// <summary>
		/// Reads the next code of the given number of bits.
		/// </summary>
		public int ReadCode(int c)
		{
			int a = BitPosition/8;
			// Reads three bytes little-endian and masks c bits, so c may be at most 17 with a
			// 7-bit offset; max_bit 16 stays inside that.
			int b = (int)((((Buffer[a]&0xFF)|((Buffer[a+1]&0xFF)<<8)|((Buffer[a+2]&0xFF)<<16)) >> (BitPosition%8)) & ~(-1<<c));
			BitPosition += c;
			return b;
		}

		/// <summary>
		/// Moves the bit position up to the next multiple of the code width in bytes.
		/// </summary>
		public void AlignToCodeWidth(int n)
		{
			int int_point = n*8;
			// Rounds BitPosition up to a multiple of n*8 bits; a position already on a boundary,
			// including 0, is left unchanged. For n = 9 and position 100, the result is 144.
			BitPosition = BitPosition - 1 + (int_point) - ((BitPosition-1+(int_point))%(int_point));
		}
	}
}
