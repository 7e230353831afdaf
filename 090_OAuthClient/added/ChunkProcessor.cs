namespace OAuthClient
{
	/// <summary>
	/// A reader of a byte stream by chunks of a length that the subclass's state machine asks for (its subclass is
	/// ChunkHeaderDecoder): x(n) asks for the next n bytes, x(0) ends the reading; the bytes written are gathered
	/// until the asked length is there, then given to ProcessChunk.
	/// </summary>
	internal abstract class ChunkProcessor
	{
		private int expected;
		private bool done;

		protected ChunkProcessor()
		{
		}

		/// <summary>Asks for the next chunk of the length; 0 ends the reading.</summary>
		protected internal void x(int length)
		{
			this.expected = length;
			this.done = length == 0;
		}

		public abstract void ProcessChunk(byte[] data, int offset, int length);

		/// <summary>Feeds bytes; each complete chunk goes to ProcessChunk; the bytes past the end of the reading are returned unread (their count).</summary>
		public int Write(byte[] data, int offset, int length)
		{
			System.IO.MemoryStream buffer = new System.IO.MemoryStream();
			buffer.Write(this.pendingBytes, 0, this.pendingBytes.Length);
			buffer.Write(data, offset, length);
			byte[] bytes = buffer.ToArray();
			int position = 0;
			while (!this.done && bytes.Length - position >= this.expected)
			{
				int size = this.expected;
				this.ProcessChunk(bytes, position, size);
				position += size;
			}
			if (this.done)
			{
				this.pendingBytes = new byte[0];
				return bytes.Length - position;
			}
			this.pendingBytes = new byte[bytes.Length - position];
			System.Array.Copy(bytes, position, this.pendingBytes, 0, this.pendingBytes.Length);
			return 0;
		}

		private byte[] pendingBytes = new byte[0];
	}
}
