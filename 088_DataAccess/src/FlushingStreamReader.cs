namespace DataAccess
{
	/// <summary>Reads bytes from a packet reader, flushing pending output when the reader asks for it.</summary>
	internal sealed class FlushingStreamReader : DataStream
	{
		private PacketReader2 reader;
		private CompressionFlusher flusher;

		/// <summary>The FlushingStreamReader class constructor.</summary>
		/// <param name="reader">The reader containing the data.</param>
		/// <param name="flusher">The object flushed before reading when needed.</param>
		public FlushingStreamReader(PacketReader2 reader, CompressionFlusher flusher)
		{
			this.reader = reader;
			this.flusher = flusher;
		}

		/// <summary>Reads the next byte of data from the stream.</summary>
		/// <returns>The next byte of data as an integer.</returns>
		public override int ReadByte()
		{
			// Pending output is flushed before the read when the reader reports it needs more
			// data.
			if (reader.w())
			{
				flusher.o();
			}
			// Reads exactly 8 bits.
			return reader.k(8);
		}
	}
}
