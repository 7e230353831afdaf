/*
 * Abstract packet whose body is streamed instead of held whole. On reading, ReadChunk pulls bytes
 * from an IPacketReader source, follows new-format partial-length headers through ReadNextLength
 * and caps each read at the bytes left in the current chunk. ReadByte and ReadBlock serve bytes
 * from Buffer, which subclasses refill in FillBuffer. On writing, Write and WriteByte collect
 * bytes in Buffer, and Flush hands them to the subclass WriteBufferedChunk. WriteData writes the
 * tag byte once, then frames new-format data as 131072-byte partial chunks, while old-format data
 * goes out raw. Finish must come last: it sends the final piece under a definite length and can
 * finish the sink.
 */
using System;

namespace DataAccess
{
	abstract internal class PartialPacketStream : ContainedPacket, IPacketReader, IByteWriter
	{
		/// <summary>
		/// Bytes left in the current length chunk; -1 means unbounded, so reads are not capped.
		/// </summary>
		private int remaining;
		/// <summary>
		/// True when the current chunk came from a partial-length header, so another length header
		/// follows it.
		/// </summary>
		private bool partialLength;
		private IPacketReader source;
		/// <summary>
		/// True until WriteData has written the tag byte and the encoded header fields.
		/// </summary>
		private bool headerPending;
		private IByteWriter sink;
		protected internal int ReadPosition;
		protected internal int WritePosition;
		/// <summary>
		/// Shared read and write buffer; ReadPosition and WritePosition index into it, and a
		/// WritePosition of 0 after FillBuffer means end of data.
		/// </summary>
		protected internal byte[] Buffer = new byte[131072];
		/// <summary>
		/// New-format output not yet sent, kept back so the last piece can carry a definite length.
		/// </summary>
		private ByteBuffer2 pending = new ByteBuffer2();
		public PartialPacketStream()
		{
			remaining = 0;
			partialLength = false;
			this.source = null;
			headerPending = true;
			this.sink = null;
			ReadPosition = 0;
			WritePosition = 0;
			pending.l();
		}
		public override bool IsPartial()
		{
			return true;
		}
		/// <summary>
		/// Every negative value becomes -1, the unbounded marker tested by ReadChunk.
		/// </summary>
		public void SetRemaining(int value)
		{
			if (value < 0)
			{
				value = -1;
			}
			remaining = value;
		}
		public void SetLastPartial(bool value)
		{
			partialLength = value;
		}
		public void SetSource(IPacketReader reader)
		{
			this.source = reader;
		}
		public void SetSink(IByteWriter writer)
		{
			this.sink = writer;
		}
		/// <summary>
		/// These two hide base members: inside this class, MarkNeedsDecoding returns remaining and
		/// GetEncoded returns partialLength.
		/// </summary>
		protected internal int MarkNeedsDecoding()
		{
			return remaining;
		}
		protected internal bool GetEncoded()
		{
			return partialLength;
		}
		protected internal bool HasSource()
		{
			return this.source != null;
		}
		protected internal bool HasSink()
		{
			return this.sink != null;
		}
		public int GetAvailable()
		{
			return 1;
		}
		public abstract int GetPartialLength();
		protected internal abstract void FillBuffer();
		protected internal abstract void WriteBufferedChunk();
		/// <summary>
		/// Returns 0..255, or -1 when FillBuffer leaves WritePosition at 0.
		/// </summary>
		public int ReadByte()
		{
			int value = -1;
			if (ReadPosition >= WritePosition)
			{
				FillBuffer();
				if (WritePosition == 0)
				{
					return value;
				}
			}
			value = Buffer[ReadPosition++] & 255;
			return value;
		}
		/// <summary>
		/// Copies as much as is buffered at each step: with 5 bytes buffered and length 10, it
		/// returns 5 if the next FillBuffer yields nothing.
		/// </summary>
		public int ReadBlock(byte[] output, int length)
		{
			int count = ReadByte();
			if (count == -1)
			{
				return count;
			}
			output[0] = (byte)count;
			count = 1;
			length--;
			int chunk = 0;
			while (length > 0)
			{
				if (ReadPosition >= WritePosition)
				{
					FillBuffer();
					if (WritePosition == 0)
					{
						return count;
					}
				}
				chunk = length < WritePosition - ReadPosition ? length : WritePosition - ReadPosition;
				OpenPgpUtil.CopyBlock(Buffer, ReadPosition, output, count, chunk);
				length -= chunk;
				ReadPosition += chunk;
				count += chunk;
			}
			return count;
		}
		/// <summary>
		/// Hides the base method and only rewinds reading to the start of Buffer; nothing is
		/// decoded.
		/// </summary>
		public void EnsureDecoded()
		{
			ReadPosition = 0;
		}
		/// <summary>
		/// When Buffer is full, Flush must bring WritePosition below 131072 through
		/// WriteBufferedChunk; otherwise chunk would be 0 and the loop would not advance.
		/// </summary>
		public void Write(byte[] data, int length)
		{
			int offset = 0;
			while (length > 0)
			{
				if (WritePosition >= 131072)
				{
					Flush();
				}
				int chunk = OpenPgpUtil.Min(length, 131072 - WritePosition);
				OpenPgpUtil.CopyBlock(data, offset, Buffer, WritePosition, chunk);
				WritePosition += chunk;
				offset += chunk;
				length -= chunk;
			}
		}
		public void WriteByte(int value)
		{
			if (WritePosition >= 131072)
			{
				Flush();
			}
			Buffer[WritePosition++] = (byte)(value & 255);
		}
		/// <summary>
		/// sink must be set through SetSink before the first flush.
		/// </summary>
		public void Flush()
		{
			WriteBufferedChunk();
			this.sink.Flush();
		}
		/// <summary>
		/// Pending bytes go out under a non-partial length; for example, 5000 bytes get the header
		/// 210, 200.
		/// </summary>
		public void Finish(bool endOfData)
		{
			Flush();
			OnBeginWrite();
			if (pending.k() > 0)
			{
				ByteBuffer2 header = new ByteBuffer2();
				ContainedPacket.EncodeLength(header, pending.k(), false);
				this.sink.Write(header.M(), header.k());
				this.sink.Write(pending.M(), pending.k());
				pending.l();
			}
			if (endOfData)
			{
				this.sink.Finish(endOfData);
			}
		}
		/// <summary>
		/// A missing source gives error 105. Zero-length partial chunks are skipped, reads are
		/// capped at remaining, -1 is returned when nothing may be read, and the next length header
		/// is read as soon as a chunk is used up.
		/// </summary>
		protected internal int ReadChunk(byte[] output, int length)
		{
			if (source == null)
			{
				throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
			}
			while (GetEncoded() && MarkNeedsDecoding() == 0)
			{
				ReadNextLength();
			}
			if (MarkNeedsDecoding() >= 0)
			{
				length = OpenPgpUtil.Min(length, MarkNeedsDecoding());
			}
			if (length <= 0)
			{
				return -1;
			}
			int count = source.ReadBlock(output, length);
			if (count < 0)
			{
				return count;
			}
			if (MarkNeedsDecoding() >= 0)
			{
				SetRemaining(MarkNeedsDecoding() - count);
				if (MarkNeedsDecoding() == 0)
				{
					ReadNextLength();
				}
			}
			return count;
		}
		protected internal virtual void OnBeginWrite()
		{
		}
		/// <summary>
		/// Old format writes data straight through because WritePacketTag marks its length as
		/// indeterminate; new format queues the encoded header fields ahead of the data in pending.
		/// </summary>
		protected internal void WriteData(byte[] data, int length)
		{
			if (headerPending)
			{
				ByteBuffer2 header = new ByteBuffer2();
				WritePacketTag(header);
				sink.Write(header.M(), header.k());
				pending.l();
				if (base.IsNewFormat())
				{
					// base.GetEncoded is required here because the unqualified name resolves to
					// the bool accessor in this class.
					pending.n(base.GetEncoded(), this.GetEncodedLength());
				}
				else
				{
					sink.Write(base.GetEncoded(), this.GetEncodedLength());
				}
				headerPending = false;
			}
			if (base.IsNewFormat())
			{
				pending.n(data, length);
				// The strict comparison always leaves 1 to 131072 bytes in pending whenever it
				// holds data, so Finish has a last piece to send under a definite length.
				while (pending.k() > 131072)
				{
					ByteBuffer2 lengthHeader = new ByteBuffer2();
					ContainedPacket.EncodeLength(lengthHeader, 131072, true);
					sink.Write(lengthHeader.M(), lengthHeader.k());
					sink.Write(pending.M(), 131072);
					pending.qR(131072);
				}
			}
			else
			{
				sink.Write(data, length);
			}
		}
		/// <summary>
		/// Acts only for a new-format partial chunk with a source; a length byte that can't be read
		/// gives error 105. For example, 0xC5 0x10 sets remaining to 1488 and marks that chunk as
		/// the last one.
		/// </summary>
		private void ReadNextLength()
		{
			if (!base.IsNewFormat() || !GetEncoded() || !HasSource())
			{
				return ;
			}
			byte[] header = new byte[5];
			int value = 0;
			value = source.ReadByte();
			if (value < 0)
			{
				throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
			}
			header[0] = (byte)value;
			int extra, length;
			extra = ContainedPacket.DecodeLength(header, base.IsNewFormat(), true);
			for (int index = 0; index < extra; index++)
			{
				value = source.ReadByte();
				if (value < 0)
				{
					throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
				}
				header[index + 1] = (byte)value;
			}
			length = ContainedPacket.DecodeLength(header, base.IsNewFormat(), false);
			SetRemaining(length);
			SetLastPartial(ContainedPacket.IsPartialLength(header[0]));
		}
		/// <summary>
		/// New format sets bits 7 and 6 plus the tag (tag 11 gives 203); old format puts tag bits
		/// 0..3 into bits 2..5 with length type 3 (tag 11 gives 175).
		/// </summary>
		private void WritePacketTag(ByteBuffer2 output)
		{
			int value = 128; // bit 7 on
			if (base.IsNewFormat())
			{
				value |= 64; // bit 6 on, the new format
				value |= this.GetTag() & 0x3F;
				output.g((byte)(value & 255));
			}
			else
			{
				value |= (this.GetTag() & 0x0F) << 2;
				value |= 3; // 11 = unknown lenth
				output.g((byte)(value & 255));
			}
		}
	}
}
