using System.CodeDom.Compiler;

namespace OAuthClient
{
	#pragma warning disable 109

	/**
	 * Input stream implementation for "push" streams. After processing a package, the processed bytes can be dropped.
	 */
	internal sealed class BufferedByteReader : ByteReader 
	{
		private MemoryBuffer buffer = new MemoryBuffer();
		/// <summary>
		/// -1 means no byte has been read since the last end of data or compaction.
		/// </summary>
		private int position = -1;

		/**
		 * Saves the given data.
		 *
		 * @param data The data to save
		 */
		public void Write(byte[] data)
		{
			buffer.Y(data);
		}

		/**
		 * Saves the given data.
		 *
		 * @param data The data to save
		 * @param off The index to start at
		 * @param len The amount of bytes to read
		 */
		public void Write(byte[] data,int off,int len)
		{
			buffer.P(data, off, len);
		}

		/**
		 * Removes all data that was already processed.
		 */
		public void Compact()
		{
			if(position >= 0 && buffer.r() > 0) 
			{
				// we can just cut this data away, as it is already processed
				buffer.W(0, position);
				// After the cut, reading restarts at index 0 of the shortened buffer.
				position = -1;
			}
		}

		/**
		 * Reads the next byte from the stream.
		 *
		 * @return The byte read, -1 if all bytes are processed
		 */
		public  override int ReadByte()
		{
			// The increment comes first, so from -1 the first read returns index 0.
			position++;

			// return the next byte
			if(position >= 0 && position < buffer.r())
			{
				return buffer.PO(position)&0xff;
			}

			// all bytes are read, indicate it
			position = -1;
			buffer.F();
			return -1;
		}

		/**
		 * Returns the number of bytes not yet read.
		 *
		 * @return Bytes still available
		 */
		public  override int Remaining()
		{
			if(position < 0)
				return buffer.r();


			// position is the index of the last byte read. For example, with 10 bytes and position
			// 3, 6 remain.
			return buffer.r() - position - 1;
		}
	};
	#pragma warning restore 109
}
