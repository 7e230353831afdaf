using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	internal partial class DataStream
	{
		/// <summary>Writes count bytes from offset.</summary>
		public virtual void WriteBytes(byte[] a, int b, int c) { Nu(a, b, c); }
	}

	/// <summary>
	/// A stream that deflates what is written to it into another stream (raw deflate, RFC 1951). A subclass adds a
	/// header before the first bytes and a trailer after the last (zlib, gzip). LB() flushes the compressed bytes so
	/// far (sync flush); uZ()/Close() finishes the stream, writes the trailer and closes the output.
	/// </summary>
	internal partial class FilterStreamBase : DataStream
	{
		protected internal DataStream Output;
		private readonly DeflateStream deflater;
		private bool started;
		private bool finished;

		public FilterStreamBase(DataStream output)
		{
			Output = output;
			deflater = new DeflateStream(new OutputAdapter(output), CompressionLevel.Optimal, true);
		}

		/// <summary>Written before the first compressed byte; nothing for raw deflate.</summary>
		protected internal virtual void WriteHeader()
		{
		}

		/// <summary>Written after the last compressed byte; nothing for raw deflate.</summary>
		protected internal virtual void WriteTrailer()
		{
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Start();
			deflater.Write(buffer, offset, count);
		}

		public override void WriteByte(int a)
		{
			Write(new byte[] { (byte)a }, 0, 1);
		}

		public override void Flush()
		{
			Start();
			deflater.Flush();
		}

		public override void LB()
		{
			Flush();
		}

		public override void Close()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			Start();
			deflater.Dispose();
			WriteTrailer();
			Output.uZ();
		}

		public override void uZ()
		{
			Close();
		}

		private void Start()
		{
			if (!started)
			{
				started = true;
				WriteHeader();
			}
		}

		/// <summary>The output as a System.IO.Stream for the deflater.</summary>
		private sealed class OutputAdapter : Stream
		{
			private readonly DataStream output;

			public OutputAdapter(DataStream output)
			{
				this.output = output;
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { output.Nu(buffer, offset, count); }
		}
	}
}
