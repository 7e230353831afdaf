/*
 * Circular output buffer for LZ decoding. Bytes are written by PutByte or copied from earlier
 * output by CopyMatch. They reach the stream whenever the buffer fills or FlushBuffer is called.
 * InitializeBuffer must run before any write.
 */
using System.IO;

namespace DataAccess
{
	internal sealed class OutputWindow
	{
		private byte[] buffer;

		private uint position;

		private uint windowSize;

		private uint streamPosition;

		private Stream outputStream;

		public uint totalBytes;

		public void InitializeBuffer(uint size)
		{
			if (this.windowSize != size)
			{
				this.buffer = new byte[(int)size];
			}
			this.windowSize = size;
			this.position = 0u;
			this.streamPosition = 0u;
		}

		/// <summary>
		/// A solid attach keeps positions and history so later matches can reach earlier output;
		/// otherwise they restart at 0.
		/// </summary>
		public void AttachOutputStream(Stream stream, bool solid)
		{
			this.Close();
			this.outputStream = stream;
			if (!solid)
			{
				this.streamPosition = 0u;
				this.position = 0u;
				this.totalBytes = 0u;
			}
		}

		public void Close()
		{
			this.FlushBuffer();
			this.outputStream = null;
		}

		/// <summary>
		/// Writes the bytes produced since the last flush and wraps position to 0 at the window
		/// end. With nothing pending it returns before touching outputStream, so Close works
		/// without a stream attached.
		/// </summary>
		public void FlushBuffer()
		{
			uint size = this.position - this.streamPosition;
			if (size == 0u)
			{
				return;
			}
			this.outputStream.Write(this.buffer, (int)this.streamPosition, (int)size);
			if (this.position >= this.windowSize)
			{
				this.position = 0u;
			}
			this.streamPosition = this.position;
		}

		public void CopyMatch(uint distance, uint length)
		{
			// An underflow wraps through uint, and adding windowSize brings it back. Example:
			// windowSize 16, position 2 and distance 4 give 13. Copying byte by byte lets length
			// exceed distance, so distance 0 repeats the last byte.
			uint source = this.position - distance - 1u;
			if (source >= this.windowSize)
			{
				source += this.windowSize;
			}
			while (length > 0u)
			{
				if (source >= this.windowSize)
				{
					source = 0u;
				}
				this.buffer[(int)(this.position++)] = this.buffer[(int)(source++)];
				if (this.position >= this.windowSize)
				{
					this.FlushBuffer();
				}
				length -= 1u;
			}
		}

		public void PutByte(byte value)
		{
			this.buffer[(int)(this.position++)] = value;
			if (this.position >= this.windowSize)
			{
				this.FlushBuffer();
			}
		}

		public byte PeekBackByte(uint distance)
		{
			uint index = this.position - distance - 1u;
			if (index >= this.windowSize)
			{
				index += this.windowSize;
			}
			return this.buffer[(int)index];
		}
	}
}
