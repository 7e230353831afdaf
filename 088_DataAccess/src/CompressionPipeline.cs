using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	// FilteredWriter's base side, as its calls use it: a FilterStreamBase made without the raw deflate of the other
	// constructor, whose subclass writes through its own pipeline c to the output adapter R; C is set while it is open.
	internal partial class FilterStreamBase
	{
		protected internal DataStream R;
		protected internal CompressionPipeline c;
		protected internal bool C;

		protected FilterStreamBase()
		{
		}

		// called before the pipeline is flushed and before it is finished (FilteredWriter overrides both with nothing)
		protected internal virtual void OnFlushing() { }
		protected internal virtual void OnClosing() { }
	}

	// FilteredWriter's flush and close go to its pipeline instead of the base's deflater (which it does not make)
	internal sealed partial class FilteredWriter
	{
		public override void Flush()
		{
			if (C)
			{
				OnFlushing();
				c.Flush();
			}
		}

		public override void Close()
		{
			if (C)
			{
				C = false;
				OnClosing();
				c.Finish();
			}
		}

		// FilteredWriter's TryWrite takes the bytes a compressor hands it (the CompressionOptions2 shape of GzipStream.WriteBuffer)
		void CompressionOptions2.WriteBuffer(byte[] buffer, int offset, int count) { TryWrite(buffer, offset, count); }
	}

	// FilteredWriter's compression settings: the level (zlib's 0-9) and the callback it registers with At (kept for its
	// owner; nothing in 088 reads it back)
	internal sealed class CompressionOptions
	{
		internal readonly int Level;
		internal CompressionOptions2 Callback;

		public CompressionOptions(int level) { Level = Math.Max(0, Math.Min(9, level)); }

		public void At(CompressionOptions2 callback) { Callback = callback; }
	}

	// FilteredWriter's output adapter: the compressed bytes written to the output (when there is one) and handed to the
	// callback (a component that tells them as its data, as 090's ArchiveWriter does with its IReadableBuffer)
	internal sealed class StreamWriterAdapter : DataStream
	{
		private readonly DataStream output;
		private readonly CompressionOptions2 callback;

		public StreamWriterAdapter(DataStream output, CompressionOptions2 callback)
		{
			this.output = output;
			this.callback = callback;
		}

		public override void Write(byte[] a, int b, int c)
		{
			if (output != null)
			{
				output.Write(a, b, c);
			}
			if (callback != null)
			{
				callback.WriteBuffer(a, b, c);
			}
		}

		public override void WriteByte(int a) { Write(new byte[] { (byte)a }, 0, 1); }

		public override void Flush()
		{
			if (output != null)
			{
				output.Flush();
			}
		}

		public override void Close()
		{
			if (output != null)
			{
				output.uZ();
			}
		}
	}

	// FilteredWriter's pipeline: raw deflate (RFC 1951, the format of FilterStreamBase) at the options' level into the
	// output adapter. Qj writes a range, x the first count bytes, Flush is a sync flush, Finish ends the data and closes
	// the adapter.
	internal sealed class CompressionPipeline
	{
		private readonly DataStream sink;
		private readonly DeflateStream deflater;
		private bool finished;

		public CompressionPipeline(DataStream sink, CompressionOptions options)
		{
			this.sink = sink;
			deflater = new DeflateStream(new DataStreamAdapter(sink), new ZLibCompressionOptions { CompressionLevel = options.Level }, true);
		}

		public void Qj(byte[] buffer, int offset, int count) { deflater.Write(buffer, offset, count); }

		public void x(byte[] buffer, int count) { Qj(buffer, 0, count); }

		public void Flush()
		{
			deflater.Flush();
			sink.Flush();
		}

		public void Finish()
		{
			if (finished)
			{
				return;
			}
			finished = true;
			deflater.Dispose();
			sink.uZ();
		}
	}
}
