/*
 * Reads at most a fixed number of bytes from a source after seeking it, with -1 meaning no limit.
 * A failed seek is kept and thrown on the first read.
 */
using System.IO;
#nullable disable
namespace DataAccess
{
	internal sealed class LimitedStream : DataStream
	{
		internal LimitedStream(DataStream d, long a, long pos, bool b)
		{
			_Source = d;
			try
			{
				if (d.Seek(a) != a)
					_ioEx = new System.IO.IOException();
			}
			catch (System.IO.IOException e)
			{
				_ioEx = e;
			}
			_size = pos;
			_deductCLF = b;
		}

		public override int ReadRange(byte[] b, int off, int len)
		{
			// The length is clamped to the room left in b; reaching the limit gives 0, not -1.
			if (off + len > b.Length)
				len = b.Length - off;

			int i = 0;

			for (; i < len; i++)
			{
				int c = ReadByte();
				if (-1 == c) break;
				b[off++] = (byte) c;
			}

			return i;
		}

		public override int ReadByte()
		{
			if (_ioEx != null) throw _ioEx;

			if (-1 == _size)
			{
				return _Source.ReadByte();
			}
			else if (_size > 0)
			{
				--_size;
				return _Source.ReadByte();
			}
			else
			{
				return -1;
			}
		}

		public override void Close()
		{
			// The source is closed only when the constructor flag asks for it.
			if (_deductCLF)
				_Source.Close();
		}

		DataStream _Source;
		long _size;

		System.IO.IOException _ioEx;
		bool _deductCLF = true;
	}
}
