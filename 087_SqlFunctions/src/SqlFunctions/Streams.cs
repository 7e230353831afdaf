using System;
using System.IO;

namespace SqlFunctions
{
	/// <summary>IDataStream's whole-buffer read and long length that RsaSigner calls (from the caller).</summary>
	internal abstract partial class IDataStream
	{
		// RsaSigner.HashInput: reads up to the buffer's length; 0 at the end
		public int Read(byte[] buffer) { return Read(buffer, 0, buffer.Length); }

		// RsaSigner.OpenStreams: the stream's length, for the progress (throws for kinds that do not know it)
		public virtual long GetLength() { return Length(); }
	}

	/// <summary>RsaSigner's input from a file: the file's bytes, its length known.</summary>
	internal sealed class FileReadStream : IDataStream
	{
		private readonly FileStream file;

		public FileReadStream(string path) { this.file = new FileStream(path, FileMode.Open, FileAccess.Read); }

		public override int ReadByte() { return this.file.ReadByte(); }

		public override int Read(byte[] buffer, int offset, int count) { return this.file.Read(buffer, offset, count); }

		public override long GetLength() { return this.file.Length; }

		public override void Close() { this.file.Dispose(); }
	}

	/// <summary>RsaSigner's input from its data: the bytes given, its length known.</summary>
	internal sealed class MemoryReadStream : IDataStream
	{
		private readonly MemoryStream memory;

		public MemoryReadStream(byte[] data) { this.memory = new MemoryStream(data, false); }

		public override int ReadByte() { return this.memory.ReadByte(); }

		public override int Read(byte[] buffer, int offset, int count) { return this.memory.Read(buffer, offset, count); }

		public override long GetLength() { return this.memory.Length; }

		public override void Close() { this.memory.Dispose(); }
	}

	/// <summary>RsaSigner's output to a file: created or overwritten on open; an output stream, not read.</summary>
	internal partial class FileWriteStream : IDataStream
	{
		protected readonly Stream output;

		public FileWriteStream(string path) : this(new FileStream(path, FileMode.Create, FileAccess.Write)) { }

		protected FileWriteStream(Stream output) { this.output = output; }

		public override int ReadByte() { throw new NotSupportedException("An output stream is not read."); }

		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException("An output stream is not read."); }

		public override void Close() { this.output.Dispose(); }
	}

	/// <summary>RsaSigner's output in memory, which CloseStreams copies out by ToArray.</summary>
	internal sealed partial class MemoryWriteStream : FileWriteStream
	{
		public MemoryWriteStream() : base(new MemoryStream()) { }

		public byte[] ToArray() { return ((MemoryStream)this.output).ToArray(); }
	}
}
