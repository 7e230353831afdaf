using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace DataAccess
{
	// ConditionalStreamCopy's compressor (its method id 0x040202 is BZip2; 089's twin DeflateCompressor calls it
	// CompressorWriter with t/K): BZip2 at the block size level (1-9, 100k each) over BouncyCastle's CBZip2OutputStream,
	// written to a DataStream; n writes, p finishes the stream and closes the output (as FilterStreamBase's uZ does).
	internal sealed class CompressionWriter
	{
		private readonly DataStream output;
		private readonly CBZip2OutputStream bzip2;
		private bool finished;

		// the third argument is 089's IBlockWriter2 (a block listener); the caller passes none
		public CompressionWriter(DataStream output, int level, object blockWriter)
		{
			this.output = output;
			this.bzip2 = new CBZip2OutputStream(new DataStreamAdapter(output), level < 1 ? 1 : (level > 9 ? 9 : level));
		}

		// writes count bytes from offset
		public void n(byte[] data, int offset, int count) { bzip2.Write(data, offset, count); }

		// finishes the compressed stream and closes the output
		public void p()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			bzip2.Dispose();
			output.uZ();
		}
	}

	// ConditionalStreamCopy's and Bzip2Compressor's (RSSBridge.cs) BZip2 reader over a DataStream (089's ArchiveInputReader,
	// W then rJ/hV there): x reads the stream header (once, before the first read), NQ reads decompressed bytes (0 at the
	// end), uZ closes it and the input.
	internal partial class DecompressionReader : DataStream
	{
		private readonly DataStream input;

		public DecompressionReader(DataStream input)
		{
			this.input = input;
		}

		// opens the BZip2 stream (CBZip2InputStream reads the "BZh" header as it is made)
		public void x()
		{
			if (InnerStream == null)
			{
				InnerStream = new CBZip2InputStream(new DataStreamAdapter(input));
			}
		}

		public override int Read(byte[] a, int b, int c)
		{
			x();
			int n = base.Read(a, b, c);
			return n < 0 ? 0 : n;
		}

		public override int ReadByte()
		{
			x();
			return base.ReadByte();
		}

		public override void Close()
		{
			if (InnerStream != null)
			{
				InnerStream.Dispose();
			}
			input.uZ();
		}
	}

	// A System.IO.Stream over a DataStream for the BZip2 streams: reads (0 at the end) and writes go to it.
	internal sealed class DataStreamAdapter : Stream
	{
		private readonly DataStream stream;

		public DataStreamAdapter(DataStream stream) { this.stream = stream; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int n = stream.Read(buffer, offset, count);
			return n < 0 ? 0 : n;
		}

		public override void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

		public override void Flush() { stream.Flush(); }

		public override bool CanRead => true;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new System.NotSupportedException();
		public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }
	}
}
