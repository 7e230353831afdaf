using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace DataAccess
{
	// JarOS.cs's listeners: JarOutputStream's and ZipArchiveWriter's (the archive events, and a file's error for the latter,
	// in the shape of ArchiveReader.OnExtractError: the listener may clear ignore[0] to fail the run)
	internal interface IJarEventSink : IArchiveEventSink
	{
	}

	internal interface IZipEventSink : IArchiveEventSink
	{
		void OnError(string message, int code, int index, string fileName, bool[] ignore);
	}

	/// <summary>
	/// A file of an archive component (JarOS.cs's JarEntry and ZipEntry): its name in the archive (compressed name), its
	/// file on disk (decompressed name; JarOutputStream keeps the manifest text there), in-memory data written instead of
	/// the file, DOS attributes (16 directory, 32 archive), the time in local ticks, sizes and CRC-32, and the bytes it
	/// takes in the archive (stored size, 0 while it is not in it).
	/// </summary>
	internal class ArchiveEntry
	{
		private string compressedName = "";
		private string decompressedName = "";
		private string inputData;
		private string archiveName = "";
		private int attributes;
		private int compressionLevel = 6;
		private long modifiedTime = DateTime.Now.Ticks;
		private long compressedSize;
		private long decompressedSize;
		private long storedSize;
		private long crc;
		private bool encrypted;

		public string GetCompressedName() { return compressedName; }
		public void SetCompressedName(string value) { compressedName = value; }
		public string GetDecompressedName() { return decompressedName; }
		public void SetDecompressedName(string value) { decompressedName = value; }
		public string GetInputData() { return inputData; }
		public void SetInputData(string value) { inputData = value; }
		public void SetArchiveName(string value) { archiveName = value; }
		public int GetAttributes() { return attributes; }
		public void SetAttributes(int value) { attributes = value; }
		public int GetCompressionLevel() { return compressionLevel; }
		public void SetCompressionLevel(int value) { compressionLevel = value; }
		public long GetModifiedTime() { return modifiedTime; }
		public void SetModifiedTime(long value) { modifiedTime = value; }
		// JarOutputStream's name of the modified time
		public long GetTimestamp() { return modifiedTime; }
		public long GetCompressedSize() { return compressedSize; }
		public void SetCompressedSize(long value) { compressedSize = value; }
		public long GetDecompressedSize() { return decompressedSize; }
		public void SetDecompressedSize(long value) { decompressedSize = value; }
		public long GetStoredSize() { return storedSize; }
		public void SetStoredSize(long value) { storedSize = value; }
		public long GetCrc() { return crc; }
		public void SetCrc(long value) { crc = value; }
		// general purpose flag bit 0 of the entry (APPNOTE 4.4.4); no writer here encrypts
		public bool IsEncrypted() { return encrypted; }
		// ZipEntry's Clone (a shallow copy)
		public virtual object Clone() { return MemberwiseClone(); }
	}

	/// <summary>An entry's header, read from a central directory or written by ZipStreamWriter (APPNOTE 4.3.7, 4.3.12).</summary>
	internal sealed class ZipEntryHeader
	{
		internal string fileName = "";
		// the time in milliseconds since 1970, 0 for none
		internal long lastModified;
		internal long compressedSize;
		internal long decompressedSize;
		// the DOS attributes (the low byte of the external attributes)
		internal int attributes;
		internal long crc;
		// the bytes the entry takes in the archive: local header, data and data descriptor
		internal long storedSize;
		internal long offset;
		internal int method;
		internal int flags;
		internal int madeBy = 20;
		internal uint dosTime;
		internal uint externalAttributes;
		internal byte[] extra = new byte[0];

		public ZipEntryHeader Copy() { return (ZipEntryHeader)MemberwiseClone(); }

		// JarOutputStream's entryInfo.GetFile(index).GetLength(): the entry's data length
		public long GetLength() { return decompressedSize; }
	}

	// what ZipStreamWriter asks of its component: the archive's bytes when it has no target (the data event), a file's data as
	// it is read, a file's data stream and link target, and whether the run is cancelled
	internal interface IWriterCallback
	{
		void WriteBuffer(byte[] buffer, int offset, int count);
		void WriteChunk(int index, byte[] buffer, int offset, int count);
		DataStream OpenEntry(int index);
		string GetLinkTarget(int index);
		bool IsCancelled();
	}

	// ZipArchiveWriter's callback: its WriteBuffer, its WriteChunk when "writetoprogressevent" is on (the bytes are counted
	// either way), its OpenEntryStream
	internal sealed class WriterCallback : IWriterCallback
	{
		private readonly ZipArchiveWriter owner;

		public WriterCallback(ZipArchiveWriter owner) { this.owner = owner; }

		public void WriteBuffer(byte[] buffer, int offset, int count) { owner.WriteBuffer(buffer, offset, count); }

		public void WriteChunk(int index, byte[] buffer, int offset, int count)
		{
			owner.bytesProcessed += count;
			if (owner.GetWriteToProgressEvent())
			{
				owner.WriteChunk(index, buffer, offset, count);
			}
		}

		public DataStream OpenEntry(int index) { return owner.OpenEntryStream(index); }

		public string GetLinkTarget(int index) { return new FileInfo(((ArchiveEntry)owner.entries[index]).GetDecompressedName()).LinkTarget ?? ""; }

		public bool IsCancelled() { return owner.cancelled; }
	}

	// SaveEntries' choice of entries: Select marks one, Apply hands the choice to the component's includedEntries
	internal sealed class EntrySelection
	{
		internal readonly ZipArchiveWriter Owner;
		private readonly bool[] selected;

		public EntrySelection(ZipArchiveWriter owner) { Owner = owner; selected = new bool[owner.entries.Count]; }

		public void Select(int index, bool value) { selected[index] = value; }
		public void SelectAll() { for (int i = 0; i < selected.Length; i++) selected[i] = true; }
		public bool IsSelected(int index) { return index < selected.Length && selected[index]; }
		public void Apply() { Owner.includedEntries = (bool[])selected.Clone(); }
	}

	// SaveEntries' list of the indexes of entries not yet in the archive
	internal sealed class RawBuffer
	{
		private readonly List<int> items = new List<int>();

		public void Add(int value) { items.Add(value); }
		public bool IsEmpty() { return items.Count == 0; }
		public int Count() { return items.Count; }
		public int Get(int index) { return items[index]; }
	}

	internal static partial class DateUtil
	{
		// JarOS's ConvertTime: milliseconds since 1970 (a file's time, a header's time) as the local ticks entries keep
		public static long ConvertTime(long millis) { return DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.Ticks; }
	}

	internal partial class TempFile
	{
		// JarOS's LastModified (Java's File.lastModified): E(), the last write time in milliseconds since 1970
		public long LastModified() { return E(); }
	}

	internal sealed partial class SeekableSource
	{
		// ZipDirectory's look for the end of central directory record: the length of the source
		public long Length() { return stream.Length; }
	}

	internal static partial class CryptoFactory
	{
		// Pbkdf2KeyDeriver's ComputeMac: the MAC (LL's names) of data under key
		public static byte[] ComputeMac(string name, byte[] key, byte[] data)
		{
			using (System.Security.Cryptography.KeyedHashAlgorithm mac = LL(name))
			{
				mac.Key = key;
				return mac.ComputeHash(data);
			}
		}
	}

	// JarOutputStream.WriteEntry's output: a zip entry begun with its header, its data written, then closed (087's
	// ZipOutputStream.PutNextEntry and CloseEntry)
	internal partial interface IChannelProxy
	{
		void PutNextEntry(ChannelHandle entry);
		void CloseEntry();
	}

	internal partial interface IZipEntryStream
	{
		// 087's ZipOutputStream.CloseEntry
		void CloseEntry();
	}

	internal sealed partial class ChannelProxy
	{
		// 087's ZipOutputWrapper.Apply (PutNextEntry): Attach
		public void PutNextEntry(ChannelHandle entry) { Attach(entry); }
		// 087's ZipOutputWrapper.Initialize: the entry stream's CloseEntry
		public void CloseEntry() { M.CloseEntry(); }
	}

	/// <summary>
	/// The zip reader of ZipArchiveWriter and JarOutputStream: Open reads an archive's central directory (APPNOTE 4.3.16,
	/// 4.3.12; no ZIP64), OpenEntry gives an entry's data (stored or deflated); AddFile and Write rebuild the archive with the
	/// chosen entries, the old ones copied as they are and the new ones written from their files.
	/// </summary>
	internal sealed class ZipDirectory
	{
		private readonly List<ZipEntryHeader> headers = new List<ZipEntryHeader>();
		private readonly List<int> added = new List<int>();
		private SeekableSource source;

		public void Open(SeekableSource input, string archiveName)
		{
			source = input;
			headers.Clear();
			added.Clear();
			long length = input.Length();
			if (length == 0L)
			{
				return;
			}
			int tail = (int)Math.Min(length, 65557L);
			byte[] end = ReadAt(length - tail, tail);
			int at = tail - 22;
			while (at >= 0 && U32(end, at) != 0x06054b50)
			{
				at--;
			}
			if (at < 0)
			{
				throw new IOException("Not a zip archive: " + archiveName);
			}
			int count = U16(end, at + 10);
			byte[] cd = ReadAt(U32(end, at + 16), (int)U32(end, at + 12));
			for (int i = 0, p = 0; i < count; i++)
			{
				if (U32(cd, p) != 0x02014b50)
				{
					throw new IOException("Bad central directory: " + archiveName);
				}
				ZipEntryHeader h = new ZipEntryHeader();
				h.madeBy = U16(cd, p + 4);
				h.flags = U16(cd, p + 8);
				h.method = U16(cd, p + 10);
				h.dosTime = U32(cd, p + 12);
				h.lastModified = FromDos(h.dosTime);
				h.crc = U32(cd, p + 16);
				h.compressedSize = U32(cd, p + 20);
				h.decompressedSize = U32(cd, p + 24);
				int n = U16(cd, p + 28), x = U16(cd, p + 30), c = U16(cd, p + 32);
				h.externalAttributes = U32(cd, p + 38);
				h.attributes = (int)(h.externalAttributes & 0xFF);
				h.offset = U32(cd, p + 42);
				h.fileName = ((h.flags & 0x800) != 0 ? Encoding.UTF8 : Encoding.Latin1).GetString(cd, p + 46, n);
				h.extra = new byte[x];
				Array.Copy(cd, p + 46 + n, h.extra, 0, x);
				p += 46 + n + x + c;
				byte[] local = ReadAt(h.offset, 30);
				h.storedSize = 30 + U16(local, 26) + U16(local, 28) + h.compressedSize;
				if ((h.flags & 8) != 0)
				{
					// the data descriptor, with or without its signature (APPNOTE 4.3.9)
					h.storedSize += U32(ReadAt(h.offset + h.storedSize, 4), 0) == 0x08074b50 ? 16 : 12;
				}
				headers.Add(h);
			}
		}

		public void SetSource(SeekableSource input) { source = input; }

		// the source is let go; its owner closes it
		public void Finish() { source = null; }

		public int Count() { return headers.Count; }

		public ZipEntryHeader GetEntry(int index) { return headers[index]; }

		// JarOutputStream's entryInfo: an entry's name and header
		public string GetName(int index) { return headers[index].fileName; }

		public ZipEntryHeader GetFile(int index) { return headers[index]; }

		// an entry's data, read whole from the source and inflated as it is read
		public DataStream OpenEntry(int index)
		{
			ZipEntryHeader h = headers[index];
			byte[] local = ReadAt(h.offset, 30);
			byte[] data = ReadAt(h.offset + 30 + U16(local, 26) + U16(local, 28), (int)h.compressedSize);
			if (h.method == 0)
			{
				return new MemoryInputStream(data);
			}
			if (h.method != 8)
			{
				throw new IOException("Unsupported compression method " + h.method + ": " + h.fileName);
			}
			return new DataStream(new DeflateStream(new MemoryStream(data), CompressionMode.Decompress));
		}

		// a new entry (its index among the component's entries) to be written by Write
		public void AddFile(EntrySelection selection, int index)
		{
			added.Add(index);
		}

		// The archive rebuilt in a temporary file under tempPath and copied to the component's output stream or archive
		// file (or its data event): the chosen entries in order, the old ones copied from input, the added ones written.
		// The headers then follow the new archive; an entry left out is no longer in it (stored size 0).
		public void Write(EntrySelection selection, string tempPath, SeekableSource input)
		{
			ZipArchiveWriter owner = selection.Owner;
			WriterCallback callback = new WriterCallback(owner);
			string folder = string.IsNullOrEmpty(tempPath) ? Path.GetTempPath() : tempPath;
			using (FileStream temp = new FileStream(Path.Combine(folder, Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose))
			{
				ZipStreamWriter writer = new ZipStreamWriter(new DataStream(temp), callback, tempPath);
				List<ZipEntryHeader> written = new List<ZipEntryHeader>();
				writer.Begin();
				for (int i = 0; i < owner.entries.Count; i++)
				{
					ArchiveEntry entry = (ArchiveEntry)owner.entries[i];
					ZipEntryHeader h = null;
					if (selection.IsSelected(i) && !owner.cancelled)
					{
						if (added.Contains(i))
						{
							h = writer.WriteEntry(callback, false, i, entry.GetCompressedName(), entry.GetAttributes(), entry.GetInputData(), 0L, entry.GetModifiedTime());
							entry.SetCompressedSize(h.compressedSize);
							entry.SetDecompressedSize(h.decompressedSize);
							entry.SetCrc(h.crc);
						}
						else if (i < headers.Count && headers[i] != null && entry.GetStoredSize() != 0L)
						{
							h = writer.CopyEntry(input, headers[i]);
						}
					}
					entry.SetStoredSize(h == null ? 0L : h.storedSize);
					written.Add(h);
				}
				writer.Finish();
				if (owner.cancelled)
				{
					return;
				}
				Stream target = owner.outputStream != null ? (Stream)owner.outputStream : owner.archivePath.Equals("") ? null : new FileStream(owner.archivePath, FileMode.Create, FileAccess.Write, FileShare.Read);
				temp.Position = 0L;
				byte[] chunk = new byte[CompressorBase.BufferSize];
				int read;
				while ((read = temp.Read(chunk, 0, chunk.Length)) > 0)
				{
					if (target != null)
					{
						target.Write(chunk, 0, read);
					}
					else
					{
						callback.WriteBuffer(chunk, 0, read);
					}
				}
				if (target != null && owner.outputStream == null)
				{
					target.Dispose();
				}
				else if (target != null)
				{
					target.Flush();
				}
				headers.Clear();
				headers.AddRange(written);
				added.Clear();
			}
		}

		private byte[] ReadAt(long position, int count)
		{
			byte[] data = new byte[count];
			source.Seek(position);
			for (int done = 0, n; done < count; done += n)
			{
				if ((n = source.Read(data, done, count - done)) <= 0)
				{
					throw new EndOfStreamException("Unexpected end of the zip archive.");
				}
			}
			return data;
		}

		internal static int U16(byte[] b, int at) { return b[at] | b[at + 1] << 8; }

		internal static uint U32(byte[] b, int at) { return (uint)(b[at] | b[at + 1] << 8 | b[at + 2] << 16 | b[at + 3] << 24); }

		// an MS-DOS date and time (APPNOTE 4.4.6, local time) in milliseconds since 1970; 0 when it is no date
		internal static long FromDos(uint value)
		{
			try
			{
				DateTime t = new DateTime((int)(value >> 25) + 1980, (int)(value >> 21) & 15, (int)(value >> 16) & 31, (int)(value >> 11) & 31, (int)(value >> 5) & 63, (int)(value & 31) * 2, DateTimeKind.Local);
				return new DateTimeOffset(t).ToUnixTimeMilliseconds();
			}
			catch (ArgumentException)
			{
				return 0L;
			}
		}

		internal static uint ToDos(DateTime t)
		{
			if (t.Year < 1980)
			{
				t = new DateTime(1980, 1, 1);
			}
			return (uint)((t.Year - 1980) << 25 | t.Month << 21 | t.Day << 16 | t.Hour << 11 | t.Minute << 5 | t.Second / 2);
		}
	}

	/// <summary>
	/// The zip writer (APPNOTE: local headers, deflated or stored data, central directory and its end record; names in
	/// UTF-8, flag bit 11; no ZIP64) to a stream, a file or, with neither, the callback's WriteBuffer. Each entry's data is
	/// deflated into a temporary file under tempPath first, so its header carries its sizes and CRC-32 (LzTables.s).
	/// </summary>
	internal sealed class ZipStreamWriter : IChannelProxy
	{
		private readonly DataStream stream;
		private readonly FileWriter2 file;
		private readonly IWriterCallback callback;
		private readonly string tempPath;
		private readonly List<ZipEntryHeader> written = new List<ZipEntryHeader>();
		private long position;
		private ZipEntryHeader current;
		private FileStream buffer;
		private Stream compressor;
		private uint crc;

		public ZipStreamWriter(DataStream output, IWriterCallback callback, string tempPath) : this(callback, tempPath) { stream = output; }

		public ZipStreamWriter(FileWriter2 output, IWriterCallback callback, string tempPath) : this(callback, tempPath) { file = output; }

		public ZipStreamWriter(IWriterCallback callback, string tempPath)
		{
			this.callback = callback;
			this.tempPath = string.IsNullOrEmpty(tempPath) ? Path.GetTempPath() : tempPath;
		}

		// a file opened "rw" may hold an older archive: it is cut to nothing first
		public void Begin()
		{
			if (file != null)
			{
				file.f(0L);
			}
			position = 0L;
		}

		public void PutNextEntry(ChannelHandle entry)
		{
			if (current != null)
			{
				CloseEntry();
			}
			current = new ZipEntryHeader();
			current.fileName = entry.Name.Replace('\\', '/');
			current.method = entry.Method == 8 ? 8 : 0;
			current.flags = 0x800;
			current.extra = entry.ExtraField ?? new byte[0];
			current.externalAttributes = (uint)entry.ExternalAttributes;
			current.attributes = entry.ExternalAttributes & 0xFF;
			current.dosTime = ZipDirectory.ToDos(entry.Time == default(DateTime) ? DateTime.Now : entry.Time);
			current.lastModified = ZipDirectory.FromDos(current.dosTime);
			buffer = new FileStream(Path.Combine(tempPath, Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
			compressor = current.method == 8 ? new DeflateStream(buffer, CompressionLevel.Optimal, true) : (Stream)buffer;
			crc = 0xFFFFFFFF;
		}

		public void Write(byte[] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc = LzTables.s[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			current.decompressedSize += count;
			compressor.Write(data, offset, count);
		}

		public void CloseEntry()
		{
			if (current.method == 8)
			{
				compressor.Dispose();
			}
			current.crc = crc ^ 0xFFFFFFFF;
			current.compressedSize = buffer.Length;
			current.offset = position;
			Out(LocalHeader(current));
			buffer.Position = 0L;
			Copy(buffer, current.compressedSize);
			buffer.Dispose();
			current.storedSize = position - current.offset;
			written.Add(current);
			current = null;
		}

		// ZipArchiveWriter's entry: a directory (attribute 16) without data, a link with its target as data (Unix mode
		// 0120777 in the external attributes' high half), else the in-memory data or the file's, told to the callback
		// chunk by chunk. storedSize, the entry's size in an older archive, is not needed: the entry is written anew.
		public ZipEntryHeader WriteEntry(IWriterCallback callback, bool isLink, int index, string name, int attributes, string inputData, long storedSize, long modifiedTime)
		{
			bool directory = (attributes & 16) != 0 && !isLink;
			ChannelHandle entry = new ChannelHandle(directory && !name.EndsWith("/") && !name.EndsWith("\\") ? name + "/" : name);
			entry.SetMethod(8);
			entry.Time = new DateTime(modifiedTime);
			entry.SetExternalAttributes(isLink ? unchecked((int)0xA1FF0000) | attributes : attributes);
			PutNextEntry(entry);
			if (isLink)
			{
				current.madeBy = 0x0314;
			}
			if (isLink || inputData != null)
			{
				byte[] data = StringUtil2.GetBytes(isLink ? callback.GetLinkTarget(index) : inputData);
				Write(data, 0, data.Length);
			}
			else if (!directory)
			{
				DataStream input = callback.OpenEntry(index);
				try
				{
					byte[] chunk = new byte[CompressorBase.BufferSize];
					int read;
					while (!callback.IsCancelled() && (read = input.Read(chunk, 0, chunk.Length)) > 0)
					{
						Write(chunk, 0, read);
						callback.WriteChunk(index, chunk, 0, read);
					}
				}
				finally
				{
					input.Close();
				}
			}
			ZipEntryHeader header = current;
			CloseEntry();
			return header;
		}

		// an entry of an older archive copied as it is (ZipDirectory.Write), at its new offset
		public ZipEntryHeader CopyEntry(SeekableSource input, ZipEntryHeader old)
		{
			ZipEntryHeader h = old.Copy();
			h.offset = position;
			input.Seek(old.offset);
			byte[] chunk = new byte[CompressorBase.BufferSize];
			for (long left = old.storedSize; left > 0L;)
			{
				int read = input.Read(chunk, 0, (int)Math.Min(chunk.Length, left));
				if (read <= 0)
				{
					throw new EndOfStreamException("Unexpected end of the zip archive.");
				}
				Out(chunk, 0, read);
				left -= read;
			}
			written.Add(h);
			return h;
		}

		// the central directory and its end record (APPNOTE 4.3.12, 4.3.16)
		public void Finish()
		{
			if (current != null)
			{
				CloseEntry();
			}
			long start = position;
			foreach (ZipEntryHeader h in written)
			{
				byte[] name = Encoding.UTF8.GetBytes(h.fileName);
				MemoryStream m = new MemoryStream();
				BinaryWriter w = new BinaryWriter(m);
				w.Write(0x02014b50);
				w.Write((ushort)h.madeBy);
				Fields(w, h, name);
				w.Write((ushort)0);
				w.Write((ushort)0);
				w.Write((ushort)0);
				w.Write(h.externalAttributes);
				w.Write((uint)h.offset);
				w.Write(name);
				w.Write(h.extra);
				Out(m.ToArray());
			}
			MemoryStream e = new MemoryStream();
			BinaryWriter end = new BinaryWriter(e);
			end.Write(0x06054b50);
			end.Write(0);
			end.Write((ushort)written.Count);
			end.Write((ushort)written.Count);
			end.Write((uint)(position - start));
			end.Write((uint)start);
			end.Write((ushort)0);
			Out(e.ToArray());
			if (stream != null)
			{
				stream.Flush();
			}
		}

		public void Close()
		{
			if (stream != null)
			{
				stream.Close();
			}
			if (file != null)
			{
				file.T();
			}
		}

		private static byte[] LocalHeader(ZipEntryHeader h)
		{
			byte[] name = Encoding.UTF8.GetBytes(h.fileName);
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(0x04034b50);
			Fields(w, h, name);
			w.Write(name);
			w.Write(h.extra);
			return m.ToArray();
		}

		// the fields local and central headers share, from "version needed" to the extra field's length
		private static void Fields(BinaryWriter w, ZipEntryHeader h, byte[] name)
		{
			w.Write((ushort)20);
			w.Write((ushort)h.flags);
			w.Write((ushort)h.method);
			w.Write(h.dosTime);
			w.Write((uint)h.crc);
			w.Write((uint)h.compressedSize);
			w.Write((uint)h.decompressedSize);
			w.Write((ushort)name.Length);
			w.Write((ushort)h.extra.Length);
		}

		private void Copy(Stream from, long count)
		{
			byte[] chunk = new byte[CompressorBase.BufferSize];
			int read;
			while (count > 0L && (read = from.Read(chunk, 0, (int)Math.Min(chunk.Length, count))) > 0)
			{
				Out(chunk, 0, read);
				count -= read;
			}
		}

		private void Out(byte[] data) { Out(data, 0, data.Length); }

		private void Out(byte[] data, int offset, int count)
		{
			if (stream != null)
			{
				stream.Write(data, offset, count);
			}
			else if (file != null)
			{
				file.x(data, offset, count);
			}
			else
			{
				callback.WriteBuffer(data, offset, count);
			}
			position += count;
		}
	}
}
