namespace OAuthClient
{
	/// <summary>A byte buffer that grows as bytes are appended (CacheFileWriter, LocalFileService's read of a whole file, BufferedByteReader).</summary>
	internal sealed partial class MemoryBuffer
	{
		private byte[] data = new byte[256];
		private int count;

		/// <summary>A copy of the bytes held.</summary>
		public byte[] S()
		{
			byte[] copy = new byte[this.count];
			System.Array.Copy(this.data, copy, this.count);
			return copy;
		}

		/// <summary>Appends the bytes.</summary>
		public void S(byte[] bytes)
		{
			this.V(bytes, 0, bytes.Length);
		}

		/// <summary>Appends one byte.</summary>
		public void g(int value)
		{
			this.Reserve(1);
			this.data[this.count++] = (byte)value;
		}

		/// <summary>Appends count bytes of the array from offset.</summary>
		public void V(byte[] bytes, int offset, int count)
		{
			this.Reserve(count);
			System.Array.Copy(bytes, offset, this.data, this.count, count);
			this.count += count;
		}

		/// <summary>Appends the bytes (BufferedByteReader's names).</summary>
		public void Y(byte[] bytes) { this.V(bytes, 0, bytes.Length); }

		/// <summary>Appends the bytes from first up to end (not included), as 088's ByteBuilder.S.</summary>
		public void P(byte[] bytes, int first, int end) { this.V(bytes, first, end - first); }

		/// <summary>The count of bytes held.</summary>
		public int r() { return this.count; }

		/// <summary>The byte at the index.</summary>
		public byte PO(int index) { return this.data[index]; }

		/// <summary>Removes the bytes from first to last (both included); the rest moves to the front.</summary>
		public void W(int first, int last)
		{
			int removed = last - first + 1;
			System.Array.Copy(this.data, last + 1, this.data, first, this.count - last - 1);
			this.count -= removed;
		}

		/// <summary>Empties the buffer.</summary>
		public void F() { this.count = 0; }

		private void Reserve(int more)
		{
			if (this.count + more > this.data.Length)
			{
				System.Array.Resize(ref this.data, System.Math.Max(this.data.Length * 2, this.count + more));
			}
		}
	}
}
