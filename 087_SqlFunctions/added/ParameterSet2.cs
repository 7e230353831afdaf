namespace SqlFunctions
{
	/// <summary>A growable byte block that the crypto and transfer code fills piece by piece (key blobs, headers, request bodies).</summary>
	internal sealed partial class ParameterSet2
	{
		private byte[] data = new byte[0];
		private int length;

		public void Append(byte[] bytes)
		{
			Append(bytes, 0, bytes.Length);
		}

		public void Append(byte[] bytes, int offset, int count)
		{
			if (data.Length < length + count)
			{
				System.Array.Resize(ref data, System.Math.Max(length + count, data.Length * 2));
			}
			System.Buffer.BlockCopy(bytes, offset, data, length, count);
			length += count;
		}

		/// <summary>The block's storage; its first GetLength() bytes are the data.</summary>
		public byte[] GetBuffer()
		{
			return data;
		}

		public int GetLength()
		{
			return length;
		}

		public void Clear()
		{
			length = 0;
		}
	}
}
