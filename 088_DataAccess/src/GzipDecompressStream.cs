using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	// GzipStream's reader of a gzip member (RFC 1952): ReadHeader reads the header (file name and
	// comment in the charset given, Latin-1 by default as the RFC has it), reads give the inflated data (the raw deflate of
	// DecompressionDecoder, which GzipStream casts it to for IsFinished), GetBytesRead counts the compressed bytes read.
	// One member is one entry: HasEntry is true until EndEntry. The trailer's CRC is not checked.
	internal sealed partial class GzipDecompressStream : DecompressionDecoder
	{
		private readonly CountingInput counter;
		private Encoding encoding = Encoding.Latin1;
		private string fileName = "";
		private string comment = "";
		private long headerLength;
		private bool entryDone;

		public GzipDecompressStream(DataStream input) : this(new CountingInput(input))
		{
		}

		private GzipDecompressStream(CountingInput counter) : base(counter)
		{
			this.counter = counter;
		}

		// whether Close closes the input (GzipStream passes its closeInputStream for a caller's stream)
		public void SetCloseInput(bool value) { counter.CloseInput = value; }

		// the charset of the header's name and comment ("" keeps Latin-1)
		public void SetCharset(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				encoding = Encoding.GetEncoding(name);
			}
		}

		// the member header: magic 31 139, method 8, flags, time, extra field, name, comment, header CRC
		public void ReadHeader()
		{
			if (counter.ReadByte() != 31 || counter.ReadByte() != 139 || counter.ReadByte() != 8)
			{
				throw new IOException("Not in GZIP format");
			}
			int flags = ReadByteOrFail();
			for (int i = 0; i < 6; i++)
			{
				ReadByteOrFail();
			}
			if ((flags & 4) != 0)
			{
				int length = ReadByteOrFail() | (ReadByteOrFail() << 8);
				for (int i = 0; i < length; i++)
				{
					ReadByteOrFail();
				}
			}
			if ((flags & 8) != 0)
			{
				fileName = ReadZeroTerminated();
			}
			if ((flags & 16) != 0)
			{
				comment = ReadZeroTerminated();
			}
			if ((flags & 2) != 0)
			{
				ReadByteOrFail();
				ReadByteOrFail();
			}
			headerLength = counter.Count;
		}

		private int ReadByteOrFail()
		{
			int b = counter.ReadByte();
			if (b < 0)
			{
				throw new EndOfStreamException("Unexpected end of GZIP header");
			}
			return b;
		}

		private string ReadZeroTerminated()
		{
			MemoryStream bytes = new MemoryStream();
			int b;
			while ((b = ReadByteOrFail()) != 0)
			{
				bytes.WriteByte((byte)b);
			}
			return encoding.GetString(bytes.ToArray());
		}

		public string GetFileName() { return fileName; }

		public string GetComment() { return comment; }

		// the compressed data's length: the input's size less the header and the 8-byte trailer; -1 when the input has no size
		public long GetCompressedLength()
		{
			try
			{
				return counter.Input.GetSize() - headerLength - 8;
			}
			catch (Exception)
			{
				return -1L;
			}
		}

		// the trailer's ISIZE (the data's length modulo 2^32) of a seekable input; -1 otherwise
		public long GetUncompressedSize()
		{
			Stream stream = counter.Input.InnerStream;
			if (stream == null || !stream.CanSeek || stream.Length < 8)
			{
				return -1L;
			}
			long position = stream.Position;
			byte[] size = new byte[4];
			stream.Position = stream.Length - 4;
			int read = stream.Read(size, 0, 4);
			stream.Position = position;
			return read == 4 ? BitConverter.ToUInt32(size, 0) : -1L;
		}

		public long GetBytesRead() { return counter.Count; }

		public bool HasEntry() { return !entryDone; }

		// reads the rest of the member's data
		public void SkipRemaining()
		{
			byte[] buffer = new byte[CompressorBase.BufferSize];
			while (Read(buffer, 0, buffer.Length) > 0)
			{
			}
		}

		public void EndEntry() { entryDone = true; }

		// the input as read, counted; closed with the reader unless SetCloseInput(false)
		private sealed class CountingInput : DataStream
		{
			internal readonly DataStream Input;
			internal long Count;
			internal bool CloseInput = true;

			public CountingInput(DataStream input) { Input = input; }

			public override int Read(byte[] a, int b, int c)
			{
				int n = Input.Read(a, b, c);
				if (n > 0)
				{
					Count += n;
				}
				return n;
			}

			public override int ReadByte()
			{
				int b = Input.ReadByte();
				if (b >= 0)
				{
					Count++;
				}
				return b;
			}

			public override void Close()
			{
				if (CloseInput)
				{
					Input.uZ();
				}
			}
		}
	}

	// Bzip2Compressor's calls on its BZip2 reader (090's ArchiveCompressor calls its archive reader at the same steps:
	// V/P/o/t there): each BZip2 stream of a concatenated file is one entry.
	internal partial class DecompressionReader
	{
		private long inputLength;
		private bool closeInput = true;
		private bool streamDone;

		// the reader over a named file and the file's length (the progress total, l)
		public DecompressionReader(DataStream input, long length) : this(input)
		{
			inputLength = length;
		}

		// the length given at making, 0 for a caller's stream
		public long l() { return inputLength; }

		// whether uZ closes the input (Bzip2Compressor passes CloseStreamAfterExtract for a caller's stream)
		public void V(bool value) { closeInput = value; }

		// whether a stream is there to read: the current one, else the next one, opened from the input after the last
		public bool o()
		{
			if (streamDone)
			{
				streamDone = false;
				InnerStream = null;
			}
			if (InnerStream == null)
			{
				try
				{
					x();
				}
				catch (Exception)
				{
					InnerStream = null;
					return false;
				}
			}
			return true;
		}

		// opens the stream (reads its "BZh" header), as Prepare asks
		public void C() { x(); }

		// D(false), asked before an entry is read (090's t(false) at the same step): the entry is this one stream, and the
		// next o() looks for the stream after it; true keeps the current stream for the next entry
		public void D(bool value) { streamDone = !value; }

		// closes the reader, and the input unless V(false)
		public override void uZ()
		{
			if (closeInput)
			{
				Close();
			}
			else if (InnerStream != null)
			{
				InnerStream.Dispose();
			}
		}
	}

	internal partial class DataStream
	{
		// the size of the stream's data (LzwDecoder's progress total); throws when the stream has none
		public virtual long GetSize() { return InnerStream.Length; }
	}

	internal partial class TempFile
	{
		// GzipStream's progress total and its output directory (a and Pj)
		public long Length() { return a(); }

		public void MakeDirectories() { Pj(); }
	}
}
