/*
 * Buffers reads from a source stream and, when constructed with normalizeNewlines true, turns each
 * bare LF into CRLF. FillBuffer refills the 4096-byte buffer and performs the conversion, Read,
 * ReadByte and Available serve from that buffer, and Unread pushes bytes back in front of the
 * unread data.
 */
using System.IO;

namespace DataAccess
{
	internal sealed class NewlineNormalizingStream : DataStream
	{
		private int position;

		private int count;

		private byte[] buffer = new byte[4096];

		private DataStream source;

		private bool normalize;

		public NewlineNormalizingStream(DataStream stream)
		{
			source = stream;
		}

		public NewlineNormalizingStream(DataStream stream, bool normalizeNewlines) : this(stream)
		{
			normalize = normalizeNewlines;
		}

		public override int Available()
		{
			int available = count - position + source.Available();
			if (available <= 0)
			{
				return 0;
			}
			return available;
		}

		public override int Read(byte[] data, int offset, int length)
		{
			int total = 0;
			while (total < length)
			{
				// Returns -1 only when the source ends before any byte was copied.
				if (position >= count)
				{
					FillBuffer();
					if (count == 0)
					{
						if (total != 0)
						{
							return total;
						}
						return -1;
					}
				}
				int chunk = length - total;
				if (count - position < chunk)
				{
					chunk = count - position;
				}
				ArrayUtil.C(buffer, position, data, offset, chunk);
				position += chunk;
				offset += chunk;
				total += chunk;
			}
			return total;
		}

		public override int Read(byte[] data)
		{
			return Read(data, 0, data.Length);
		}

		/// <summary>
		/// Unlike Read, running out of data throws IOException instead of returning -1.
		/// </summary>
		public override int ReadByte()
		{
			if (position >= count)
			{
				FillBuffer();
				if (count == 0)
				{
					throw new IOException("No more data.");
				}
			}
			return buffer[position++] & 255;
		}

		public override void Close()
		{
			source.Close();
		}

		/// <summary>
		/// Builds a new buffer with data first and the unread remainder after it, at least 4096
		/// bytes long; e.g. 3 bytes pushed back over 10 unread gives count 13.
		/// </summary>
		public void Unread(byte[] data)
		{
			int total = data.Length + count - position;
			byte[] combined = new byte[(total > 4096) ? total : 4096];
			ArrayUtil.C(data, 0, combined, 0, data.Length);
			ArrayUtil.C(buffer, position, combined, data.Length, count - position);
			buffer = combined;
			position = 0;
			count = total;
		}

		private void FillBuffer()
		{
			if (normalize)
			{
				position = (count = 0);
                // Reads at most 4095 bytes so one more byte still fits when the chunk ends with
                // CR.
                count = source.Read(buffer, position, 4095);
				if (count < 0)
				{
					count = 0;
				}
				if (count > 0)
				{
					// When the chunk ends in CR, the next byte is pulled in as well, so a CR LF
					// pair is never split and the LF cannot land at index 0 of the next fill,
					// where it would gain an extra CR.
					if (buffer[count - 1] == 13 && source.Read(buffer, count, 1) == 1)
					{
                        count++;
					}
					ByteBuilder normalized = new ByteBuilder(count);
					int start = 0;
					for (int i = 0; i < count; i++)
					{
						// Example: a LF b CR LF c becomes a CR LF b CR LF c; existing CR LF pairs
						// are left unchanged.
						if (buffer[i] == 10 && (i == 0 || (i > 0 && buffer[i - 1] != 13)))
						{
							normalized.S(buffer, start, i);
							normalized.l("\r\n");
							start = i + 1;
						}
					}
					if (start < count)
					{
						normalized.S(buffer, start, count);
					}
					// If normalizing grew the data past 4096 bytes, buffer is replaced by the
					// larger normalized array.
					if (normalized.U() <= 4096)
					{
						ArrayUtil.C(normalized.g(), 0, buffer, 0, normalized.U());
					}
					else
					{
						buffer = normalized.g();
					}
                    count = normalized.U();
				}
				return;
			}
            position = (count = 0);
            count = source.Read(buffer, position, 4096);
            if (count < 0)
            {
                count = 0;
            }
		}
	}
}
