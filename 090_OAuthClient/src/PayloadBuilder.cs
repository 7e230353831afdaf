using MelmeTro;

namespace OAuthClient
{
	internal class PayloadBuilder
	{
		private readonly ByteBuffer3 buffer = new ByteBuffer3();

		/// <summary>
		/// Appends the supplied bytes to the internal buffer.
		/// </summary>
		public void Append(byte[] data)
		{
			if (data != null)
			{
				this.buffer.AppendBytes(data);
			}
		}

		/// <summary>
		/// Get the bytes in the internal buffer.    </summary>
		/// <returns>    the buffer bytes. </returns>
		public byte[] GetBytes()
		{
			return this.buffer.ToArray();
		}

		/// <summary>
		/// The number of bytes that have been written.
		/// </summary>
		public int GetSize()
		{
			return this.buffer.GetLength();
		}
	}
}
