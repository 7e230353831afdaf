/*
 * Holds the input bytes a match finder reads, in one buffer whose live part slides toward the
 * front as reading advances. currentPosition, filledSize and positionLimit are relative to
 * bufferStart. Callers can therefore keep stored positions while SlideBuffer moves bytes and
 * ShiftOffsets rebases. AllocateBuffer runs first, then AttachStream, then ResetBuffer starts
 * reading.
 */
using System.IO;

namespace DataAccess
{
	internal class SlidingWindowBase
	{
		public byte[] WindowBuffer;

		private Stream inputStream;

		/// <summary>
		/// Past this position AdvanceReadPosition refills; until the stream ends, it keeps
		/// keepSizeAfter bytes of lookahead.
		/// </summary>
		private uint positionLimit;

		private bool streamEnded;

		/// <summary>
		/// Highest absolute index the read position may reach before a slide: capacity minus the
		/// lookahead reserve.
		/// </summary>
		private uint lastSafePosition;

		public uint bufferStart;

		public uint bufferCapacity;

		public uint currentPosition;

		private uint keepSizeBefore;

		private uint keepSizeAfter;

		public uint filledSize;

		public void SlideBuffer()
		{
			// Keeps keepSizeBefore bytes of history before the current byte, plus one more when
			// possible. bufferStart drops by the same amount, so relative positions are unchanged.
			uint offset = this.bufferStart + this.currentPosition - this.keepSizeBefore;
			if (offset > 0u)
			{
				offset -= 1u;
			}
			uint numBytes = this.bufferStart + this.filledSize - offset;
			for (uint index = 0u; index < numBytes; index += 1u)
			{
				this.WindowBuffer[(int)index] = this.WindowBuffer[(int)(offset + index)];
			}
			this.bufferStart -= offset;
		}

		public virtual void FillBuffer()
		{
			if (this.streamEnded)
			{
				return;
			}
			for (;;)
			{
				// Free space after the filled data. Reading repeats because Read may return fewer
				// bytes than requested.
				int size = 0 - (int)this.bufferStart + (int)this.bufferCapacity - (int)this.filledSize;
				if (size == 0)
				{
					break;
				}
				int bytesRead = this.inputStream.Read(this.WindowBuffer, (int)(this.bufferStart + this.filledSize), size);
				if (bytesRead == 0)
				{
					// At end of stream every filled byte becomes readable, capped at
					// lastSafePosition.
					this.positionLimit = this.filledSize;
					if (this.bufferStart + this.positionLimit > this.lastSafePosition)
					{
						this.positionLimit = this.lastSafePosition - this.bufferStart;
					}
					this.streamEnded = true;
					return;
				}
				this.filledSize += (uint)bytesRead;
				if (this.filledSize >= this.currentPosition + this.keepSizeAfter)
				{
					this.positionLimit = this.filledSize - this.keepSizeAfter;
				}
			}
		}

		private void FreeBuffer()
		{
			this.WindowBuffer = null;
		}

		public void AllocateBuffer(uint before, uint after, uint reserve)
		{
			this.keepSizeBefore = before;
			this.keepSizeAfter = after;
			uint blockSize = before + after + reserve;
			// Reallocates only when the buffer is missing or its size changed.
			if (this.WindowBuffer == null || this.bufferCapacity != blockSize)
			{
				this.FreeBuffer();
				this.bufferCapacity = blockSize;
				this.WindowBuffer = new byte[(int)this.bufferCapacity];
			}
			this.lastSafePosition = this.bufferCapacity - after;
		}

		public void AttachStream(Stream stream)
		{
			this.inputStream = stream;
		}

		public void DetachStream()
		{
			this.inputStream = null;
		}

		public void ResetBuffer()
		{
			this.bufferStart = 0u;
			this.currentPosition = 0u;
			this.filledSize = 0u;
			this.streamEnded = false;
			this.FillBuffer();
		}

		public void AdvanceReadPosition()
		{
			this.currentPosition += 1u;
			if (this.currentPosition > this.positionLimit)
			{
				if (this.bufferStart + this.currentPosition > this.lastSafePosition)
				{
					this.SlideBuffer();
				}
				this.FillBuffer();
			}
		}

		public byte PeekByteAt(int index)
		{
			// index may be negative, to look back from the current position.
			return this.WindowBuffer[(long)(ulong)(this.bufferStart + this.currentPosition) + index];
		}

		public uint CountMatchingBytes(int index, uint distance, uint limit)
		{
			// After the stream has ended, limit is clipped to the bytes present. Example: distance
			// 0 compares each byte with the one just before it.
			if (this.streamEnded && (long)this.currentPosition + index + (long)limit > (long)this.filledSize)
			{
				limit = this.filledSize - (uint)((long)this.currentPosition + index);
			}
			distance += 1u;
			uint start = this.bufferStart + this.currentPosition + (uint)index;
			uint count = 0u;
			while (count < limit && (int)this.WindowBuffer[(int)(start + count)] == (int)this.WindowBuffer[(int)(start + count - distance)])
			{
				count += 1u;
			}
			return count;
		}

		public uint GetRemainingBytes()
		{
			return this.filledSize - this.currentPosition;
		}

		/// <summary>
		/// Only bufferStart + currentPosition stays fixed. A negative subValue wraps through uint
		/// and shifts the other way, as Reset's -1 does.
		/// </summary>
		public void ShiftOffsets(int subValue)
		{
			this.bufferStart += (uint)subValue;
			this.positionLimit -= (uint)subValue;
			this.currentPosition -= (uint)subValue;
			this.filledSize -= (uint)subValue;
		}
	}
}
