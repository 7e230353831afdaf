/*
 * Reads a stream framed as length-prefixed chunks and returns only the payload bytes. Each chunk
 * starts with a size line ended by a carriage return. Up to 4096 payload bytes are buffered and
 * the rest are read straight from source, then the two bytes after each payload are skipped. A
 * size of zero or less, or the end of input, ends the stream.
 */
using Microsoft.Win32.SafeHandles;
namespace DataAccess
{
internal sealed class LineEncodedStream : DataStream
{
	/// <summary>
	/// 0 means a size line is expected next; 1 means payload bytes of the current chunk remain.
	/// </summary>
	private int state;

	private DataStream source;

	private long chunkLength;

	private long chunkPosition;

	private bool endOfStream;

	private byte[] chunkBuffer;

	public LineEncodedStream(DataStream stream)
	{
		source = stream;
	}

	/// <summary>
	/// Serves bytes from chunkBuffer at chunkPosition while it lasts, then drops the buffer and
	/// reads from source.
	/// </summary>
	private int NextByte()
	{
		if (chunkBuffer != null && chunkPosition < (long)chunkBuffer.Length)
		{
			return (int)chunkBuffer[chunkPosition] & 0xFF;
		}
		chunkBuffer = null;
		return source.ReadByte();
	}

	public override int ReadByte()
	{
		if (endOfStream)
		{
			return -1;
		}
		while (true)
		{
			switch (state)
			{
			case 0:
			{
				string text = "";
				int num;
				while (true)
				{
					num = NextByte();
					if (num == -1)
					{
						endOfStream = true;
						return -1;
					}
					if (num == 13)
					{
						break;
					}
					if (num == 10)
					{
						continue;
					}
					string str = text;
					char c = (char)num;
					text = str + c;
				}
				// Discards the byte that follows the carriage return.
				num = NextByte();
				chunkLength = StringUtil2.xv(text);
				if (chunkLength <= 0)
				{
					endOfStream = true;
					chunkBuffer = null;
					return -1;
				}
				chunkPosition = 0L;
				chunkBuffer = new byte[(int)System.Math.Min(chunkLength, 4096L)];
				int num2 = source.Read(chunkBuffer);
				if (num2 <= 0)
				{
					chunkBuffer = null;
				}
				else if (num2 != chunkBuffer.Length)
				{
					// A short read trims the buffer, so NextByte switches to source at the right
					// point.
					chunkBuffer = StringUtil2.a(chunkBuffer, 0, num2);
				}
				state = 1;
				continue;
			}
			case 1:
				if (chunkPosition >= chunkLength)
				{
					chunkBuffer = null;
					NextByte();
					NextByte();
					state = 0;
					continue;
				}
				break;
			default:
				return -1;
			}
			int num3 = NextByte();
			if (num3 < 0)
			{
				endOfStream = true;
				return num3;
			}
			chunkPosition++;
			return num3;
		}
	}

	public override void Reset()
	{
		chunkBuffer = null;
		state = 0;
		endOfStream = false;
		chunkLength = 0L;
		chunkPosition = 0L;
		source.Reset();
	}

	public override int Available()
	{
		if (endOfStream)
		{
			return 0;
		}
		return source.Available();
	}

	public override int Read(byte[] b)
	{
		for (int i = 0; i < b.Length; i++)
		{
			int num = ReadByte();
			if (num < 0)
			{
				return i;
			}
			b[i] = (byte)(0xFF & num);
		}
		return b.Length;
	}
}
}
