using System;
using System.Text;
using MelmeTro;

namespace OAuthClient
{

	/// <summary>
	/// Growable byte buffer used to build encoded text and binary output
	/// with as few data copies as possible.
	/// </summary>
	internal sealed class ByteBuffer3
	{
		private byte[] buffer;
		private int count;
		private string encodingName = Encoding.UTF8.WebName;

		/// <summary>
		/// Creates an empty buffer with a default size.
		/// </summary>
        internal ByteBuffer3()
		{
			buffer = new byte[256];
		}

		/// <summary>
		/// Declares the encoding to use for converting strings into byte[] output.
		/// </summary>
		/// <param name="name">The encoding to use</param>
		/// <returns>A reference to this buffer</returns>
		internal ByteBuffer3 SetEncoding(String name)
		{
			encodingName = name;
			return this;
		}

		/// <summary>
		/// Replaces the contents of the buffer with the supplied bytes.
		/// </summary>
		/// <param name="data">The byte[] to write to the buffer</param>
		/// <param name="offset">The offset to start writing from</param>
		/// <param name="length">The number of bytes of data to write</param>
		/// <returns>A reference to this buffer</returns>
		internal ByteBuffer3 WriteSegment(byte[] data, int offset, int length)
		{
			if (buffer.Length > length)
			{
				BufferCopy.a(data, offset, buffer, 0, length);
			}
			else
			{
				buffer = ByteArrayHelper.GetSubArray(data, offset, length);
			}
			count = length;
			return this;
		}

		internal ByteBuffer3 WriteBytes(byte[] data, int length)
		{
			return WriteSegment(data, 0, length);
		}

		internal ByteBuffer3 WriteAll(byte[] data)
		{
			return WriteBytes(data, data.Length);
		}

		/// <summary>
		/// Replaces the contents of the buffer with the string, encoded using
		/// the default encoding or the encoding provided with SetEncoding().
		/// </summary>
		internal ByteBuffer3 WriteText(String text)
		{
			return WriteAll(StringUtil2.uC(text, encodingName));
		}

		/// <summary>
		/// Appends the string to the end of this buffer, encoding the
		/// string using the default encoding or the encoding provided with
		/// SetEncoding().
		/// </summary>
		internal ByteBuffer3 AppendText(String text)
		{
			return this.AppendBytes(StringUtil2.uC(text, encodingName));
		}

		/// <summary>
		/// Appends the supplied bytes to the end of this buffer, growing it
		/// as needed.
		/// </summary>
		internal ByteBuffer3 AppendBytes(byte[] data)
		{
			return AppendRange(data, 0, data.Length);
		}

		internal ByteBuffer3 AppendRange(byte[] data, int start, int end)
		{
			if (data != null)
			{
				int length = end - start;
				this.EnsureCapacity(length);
				BufferCopy.a(data, start, buffer, count, length);
				count += length;
			}
			return this;
		}

		private void EnsureCapacity(int extra)
		{
			int needed = count + extra;
			if (buffer.Length < needed)
			{
				byte[] grown = new byte[needed + needed / 4];
				BufferCopy.a(buffer, 0, grown, 0, count);
				buffer = grown;
			}
		}

		/// <summary>
		/// This method returns the contents of the buffer as a new byte[]
		/// array. The returned byte[] does not include trailing or leading padding.
		/// </summary>
		/// <returns> The contents of the buffer as a byte[]. </returns>
		internal byte[] ToArray()
		{
			byte[] result = new byte[count];
			BufferCopy.a(buffer, 0, result, 0, count);
			return result;
		}

		internal byte[] CopyRange(int start, int end)
		{
			byte[] result = new byte[end - start];
			BufferCopy.a(buffer, start, result, 0, end - start);
			return result;
		}

		/// <summary>
		/// This functions returns the length of the output.
		/// </summary>
		internal int GetLength()
		{
			return count;
		}

		/// <summary>
		/// Decodes the contents of the buffer into a String.
		/// Throws MIRORELException on error.
		/// </summary>
		public String ToText()
		{
			try
			{
				return StringUtil2.EJ(buffer, 0, count, encodingName);
			}
			catch (Exception ex)
			{
				throw new MIRORELException("CustomByteBuffer2", StringUtil2.wZ(ex), ex);
			}
		}
	}
}
