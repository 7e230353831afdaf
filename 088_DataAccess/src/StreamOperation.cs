using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	// The coder stage of PlainStreamCopy, AlternateStreamCopy and ConditionalStreamCopy (089's twins GzipTransform and
	// DeflateCompressor derive from a TransformStage that nothing in the repo holds; the callers settle it): a method id
	// (0 copy, 0x040108 deflate, 0x040202 the other codec), the input streams read by Y(i), the output streams written by
	// V(i), and Execute, which runs the stage.
	internal abstract class StreamOperation
	{
		private readonly long methodId;
		private readonly List<SourceStream> sources = new List<SourceStream>();
		private readonly List<TargetStream> targets = new List<TargetStream>();

		protected StreamOperation(long methodId)
		{
			this.methodId = methodId;
		}

		// the id the subclass passes (its callers settle it)
		public long GetMethodId() { return methodId; }

		// adds an input stream; Y(i) gives it back
		public void AddSource(SourceStream source) { sources.Add(source); }

		// adds an output stream; V(i) gives it back
		public void AddTarget(TargetStream target) { targets.Add(target); }

		// the i-th input (the copies read input 0)
		protected internal SourceStream Y(int index) { return sources[index]; }

		// the i-th output (the copies write output 0)
		protected internal TargetStream V(int index) { return targets[index]; }

		// runs the stage: reads the inputs to their end and writes the outputs
		public abstract void Execute();
	}

	// An input of a StreamOperation (089's IInputStream): Read as DataStream's (0 or -1 at the end); AG() the stream under it
	// (089's GetLocator).
	internal class SourceStream
	{
		private readonly DataStream stream;

		public SourceStream(DataStream stream) { this.stream = stream; }

		public int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

		// 089's IInputStream.GetLocator
		public DataStream AG() { return stream; }
	}

	// An output of a StreamOperation (089's IWritableStream): Write; AI() the stream under it (089's GetLocator).
	internal class TargetStream
	{
		private readonly DataStream stream;

		public TargetStream(DataStream stream) { this.stream = stream; }

		public void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

		// 089's IWritableStream.GetLocator
		public DataStream AI() { return stream; }
	}

	// AlternateStreamCopy's reader of raw deflate (RFC 1951) over a DataStream, the counterpart of FilterStreamBase (089's
	// BlockDecompressor, rJ/hV there): NQ reads inflated bytes (0 at the end), uZ closes it and the input.
	internal class DecompressionDecoder : DataStream
	{
		private readonly DataStream input;
		private bool finished;

		public DecompressionDecoder(DataStream input)
			: base(new DeflateStream(new InputAdapter(input), CompressionMode.Decompress))
		{
			this.input = input;
		}

		public override int Read(byte[] a, int b, int c)
		{
			int n = base.Read(a, b, c);
			if (n <= 0 && c > 0)
			{
				finished = true;
				return 0;
			}
			return n;
		}

		// GzipStream's check that nothing is left to read (the caller settles it)
		public bool IsFinished() { return finished; }

		public override void Close()
		{
			base.Close();
			input.uZ();
		}

		private sealed class InputAdapter : Stream
		{
			private readonly DataStream input;

			public InputAdapter(DataStream input) { this.input = input; }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = input.Read(buffer, offset, count);
				return n < 0 ? 0 : n;
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => false;
			public override long Length => throw new System.NotSupportedException();
			public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
			public override void SetLength(long value) { throw new System.NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
		}
	}
}
