using System;

namespace OAuthClient
{
	/// <summary>
	/// Some kind of data queue class.
	/// </summary>
	internal class ByteBuffer2
	{
		public ByteBuffer2()
		{
			// A growable buffer starts at 256 bytes. fixedSize -1 means Reset keeps whatever array
			// has grown.
			buffer = new byte[256];
			fixedSize = -1;
		}

		/// <summary>
		/// The text is turned into bytes by wk.
		/// </summary>
		public ByteBuffer2(string text) : this(StringUtil2.wk(text))
		{
		}

		/// <summary>
		/// Creates the queue from an array of bytes.
		/// </summary>
		/// <param name="data">An array of bytes.</param>
		public ByteBuffer2(byte[] data) : this(data, 0, data.Length)
		{
		}
		public ByteBuffer2(byte[] data, int offset, int count)
		{
			buffer = new byte[256];
			fixedSize = -1;
			SetBytes(data, offset, count);
		}

		public ByteBuffer2(int size)
		{
			buffer = new byte[size];
			// A fixed-size buffer can still grow, but Reset goes back to an array of the original
			// size.
			fixedSize = size;
		}

		public ByteBuffer2 WithEncoding(string encodingName)
		{
			encoding = encodingName;
			return this;
		}

		/// <summary>
		/// Clears the whole queue.
		/// </summary>
		public void Reset()
		{
			length = 0;
			if (fixedSize != -1 && this.buffer.Length != fixedSize)
			{
				this.buffer = new byte[fixedSize];
			}
		}

		public ByteBuffer2 SetBytes(byte[] data, int offset, int count)
		{
			// Data that fits is copied into the current array. Otherwise a trimmed copy replaces
			// it, and Slice clamps the range.
			if (this.buffer.Length > count)
			{
				BufferCopy.a(data, offset, this.buffer, 0, count);
			}
			else
			{
				this.buffer = ByteBuffer2.Slice(data, offset, count);
			}
			length = count;
			return this;
		}

		/// <summary>
		/// Add encoded data to the queue.
		/// </summary>
		/// <param name="text">Data to add encoded in the Encoding specified by WithEncoding()</param>
		/// <returns>itself.</returns>
		public ByteBuffer2 AppendString(string text)
		{
			return AppendBytes(StringUtil2.uC(text, encoding));
		}

		/// <summary>
		/// Adds byte[] data to the queue.
		/// </summary>
		/// <param name="data">the byte values to add</param>
		/// <returns>itself.</returns>
		public ByteBuffer2 AppendBytes(byte[] data)
		{
			return AppendRange(data, 0, data.Length);
		}

		/// <summary>
		/// end is exclusive, so count = end - start. A null array is ignored.
		/// </summary>
		public ByteBuffer2 AppendRange(byte[] data, int start, int end)
		{
			if (data != null)
			{
				int count = end - start;
				EnsureCapacity(count);
				BufferCopy.a(data, start, this.buffer, length, count);
				length += count;
			}
			return this;
		}

		public ByteBuffer2 AppendByte(byte value)
		{
			EnsureCapacity(1);
			this.buffer[length++] = value;
			return this;
		}

		/// <summary>
		/// Removes items from the queue in index start and up to index end
		/// </summary>
		/// <param name="start">start index, inclusive</param>
		/// <param name="end">end index, exclusive</param>
		/// <returns>itself.</returns>
		public ByteBuffer2 RemoveRange(int start, int end)
		{
			// Ranges that are empty or out of bounds are ignored silently. The bytes after end
			// shift down, so the data starting at index 0 stays contiguous.
			if (0 <= start && start < end && end <= length)
			{
				BufferCopy.a(this.buffer, end, this.buffer, start, length - end);
				length -= end - start;
			}
			return this;
		}

		private void EnsureCapacity(int extra)
		{
			int required = length + extra;
			if (this.buffer.Length < required)
			{
				// Growth is 25% above what is needed. For example, 256 bytes plus 300 more gives
				// 556 + 139 = 695.
				byte[] grown = new byte[required + required / 4];
				BufferCopy.a(buffer, 0, grown, 0, length);
				buffer = grown;

				// collectGarbage is never set here, so it stays false.
				if (this.collectGarbage)
				{
					System.GC.Collect(); // Useful for memory debugging.
				}
			}
		}

		public byte[] ToArray()
		{
			byte[] result = new byte[this.length];
			BufferCopy.a(buffer, 0, result, 0, length);
			return result;
		}

		/// <returns>the byte length of the data</returns>
		public int GetLength()
		{
			return this.length;
		}

		public static byte[] Slice(byte[] data, int offset, int count)
		{
			if (data == null)
			{
				return ByteBuffer2.EmptyBytes;
			}

			// offset is clamped to 0..data.Length, and count is cut to what remains. Out-of-range
			// input gives a shorter or empty copy, never an exception.
			if (offset < 0)
				offset = 0;
			else if (offset > data.Length)
				offset = data.Length;

			if (count < 0)
				count = 0;
			if (offset + count > data.Length)
				count = data.Length - offset;
			return ByteBuffer2.CopyRange(data, offset, count);
		}

		private static byte[] CopyRange(byte[] data, int offset, int count)
		{
			byte[] result = new byte[count];
			BufferCopy.a(data, offset, result, 0, count);
			return result;
		}

		/// <summary>
		/// Decodes and removes the buffered text as UTF-8. A multibyte character cut off at the end
		/// is kept for the next call.
		/// </summary>
		public string TakeUtf8Text()
		{
			int tail = 0;
			int cut = 0;
			if (length == 0)
			{
				return "";
			}
			int next;
			//INCOMPLETE BYTE
			do
			{
				byte current = this.buffer[length - 1 - tail];
				// An ASCII last byte means the buffer ends on a full character, so nothing is held
				// back.
				if ((current & 128) == 0)
				{
					break;
				}
				bool found = false;
				// Masks are tried from the longest lead pattern down to the shortest, so a lead
				// byte matches its own length first. Continuation bytes (10xxxxxx) match none, and
				// the scan steps back.
				for (int i = ByteBuffer2.utf8LeadMasks.Length; i > 0; i--)
				{
					if ((current & ByteBuffer2.utf8LeadMasks[i - 1]) == ByteBuffer2.utf8LeadMasks[i - 1])
					{
						// When the lead byte's sequence length (i + 1) equals tail + 1, the
						// character is complete and nothing is cut. Otherwise tail + 1 bytes are
						// held back. For example, a lone 0xE2 at the end gives tail 0 and i 2, so
						// 1 byte is held.
						cut = (i - tail == 0) ? 0 : tail + 1;
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
				next = tail + 1;
				tail = next;
			} while (next < length);
			// Only complete bytes are decoded. The rest moves to the front for the next append.
			string text = StringUtil2.EJ(buffer, 0, length - cut, "utf-8");
			RemoveRange(0, length - cut);
			return text;
		}

		/// <summary>
		/// Default encoding string-value of this object.
		/// </summary>
		/// <returns>The default encoding as a string of this byte[]</returns>
		public string ToAnsiString()
		{
			// On .NET Core, GetEncoding(0) gives the default encoding, which is UTF-8, not an ANSI
			// code page.
			return System.Text.Encoding.GetEncoding(0).GetString(buffer, 0, length);
		}

		/// <summary>
		/// String-value of this object.
		/// </summary>
		/// <returns>The text decoded with the encoding set by WithEncoding()</returns>
		public string ToEncodedString()
		{
			return StringUtil2.EJ(buffer, 0, length, encoding);
		}

		private byte[] buffer;
		private int length;
		private int fixedSize;
		private bool collectGarbage;
		private string encoding = "utf-8";
		/// <summary>
		/// Lead-byte patterns for sequences of 2 to 6 bytes: 110xxxxx, 1110xxxx, 11110xxx, 111110xx
		/// and 1111110x.
		/// </summary>
		private static byte[] utf8LeadMasks = new byte[]
		{
			192,
			224,
			240,
			248,
			252
		};

	/// <summary>
	/// Empty byte array.
	/// </summary>
		public static byte[] EmptyBytes = new byte[] {
	};
	}
}
