// What src/JarArchiver.cs (090's jar writer, 088's JarOutputStream) calls and no part of 090 holds: its base NativeArchiveEngine
// (088's ZipComponentWriter, on ArchiveProcessor as 088's is on CompressorBase), its entry ZipEntryBase (088's ArchiveEntry),
// the zip writer ZipOutput (088's ZipStreamWriter) behind IZipOutput/ZipEntryInfo (088's IChannelProxy/ChannelHandle), and the
// reader gpw (088's ZipDirectory, over System.IO.Compression's ZipArchive), each with only what JarArchiver and its base call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace OAuthClient
{
	// 088's IJarEventSink: JarArchiver's listener, the archive events of ArchiveProcessor's listener
	internal interface IJarSource : IExtractionCallbacks { }

	internal abstract class NativeArchiveEngine : ArchiveProcessor
	{
		// 088's ZipComponentWriter.entries (ZipEntryBase items)
		internal ArrayList gnk = new ArrayList();
		// 088's ZipComponentWriter.entryInfo: the archive read by LoadManifestText
		internal ZipReader gpw;
		// 088's CompressorBase.charset: the charset of text entries
		private string charset = "";

		// 088's ZipComponentWriter(events, owner)
		protected NativeArchiveEngine(object listener, object owner) : base(owner) { gny = listener as IExtractionCallbacks; }

		// 088's ZipComponentWriter.SetEncoding
		public void W(string value) { charset = value; }

		// 088's CompressorBase.NormalizeName: the path in native separators (ArchiveProcessor.o)
		protected internal string LF(string path) { return o(path); }

		// 088's ZipComponentWriter.AddNewEntry
		protected internal abstract void CreateEntry();

		// 088's ZipComponentWriter.EnsureManifestEntries: the base needs no entries of its own
		public virtual void EnsureManifestEntries() { }

		// 088's ZipComponentWriter.ReadManifest: the archive (the caller's stream, else the file) opened, its entries loaded
		public virtual void LoadManifestText()
		{
			CloseWriter();
			Stream source = gnw == null ? File.OpenRead(C) : new MemoryStream();
			if (gnw != null)
			{
				byte[] chunk = new byte[4096];
				for (int read; (read = gnw.ReadBlock(chunk, 0, chunk.Length)) > 0;) source.Write(chunk, 0, read);
				source.Position = 0L;
				if (gnt) gnw.Close();
			}
			gpw = new ZipReader(source);
			gnk.Clear();
			for (int i = 0; i < gpw.Count(); i++)
			{
				ZipEntryInfo header = gpw.E(i);
				CreateEntry();
				ZipEntryBase entry = (ZipEntryBase)gnk[i];
				entry.Y(header.name);
				entry.q(o(header.name));
				entry.u(header.externalAttributes & 0xFF);
				entry.time = new DateTimeOffset(header.time).ToUnixTimeMilliseconds();
			}
		}

		// 088's ZipComponentWriter.WriteEntry: a directory (attribute 16) bare, else its in-memory data, its source or its file
		protected internal virtual void WriteEntry(int index, IZipOutput output)
		{
			ZipEntryBase entry = (ZipEntryBase)gnk[index];
			bool[] skip = new bool[1];
			P(index, skip);
			if (skip[0]) return;
			bool directory = (entry.attributes & 16) != 0;
			ZipEntryInfo header = new ZipEntryInfo(directory && !entry.M().EndsWith("/") ? entry.M() + "/" : entry.M());
			header.eh(8);
			header.time = DateTimeOffset.FromUnixTimeMilliseconds(entry.sc()).LocalDateTime;
			header.dT(entry.attributes);
			output.eX(header);
			DataStream input = entry.inputData != null ? new ByteArraySource(Encode(entry.inputData)) : entry.source != null ? entry.source : directory ? null : new FileReaderStream(entry.H());
			if (input != null)
			{
				try
				{
					byte[] chunk = new byte[4096];
					for (int read; !h && (read = input.ReadBlock(chunk, 0, chunk.Length)) > 0;)
					{
						output.ms(chunk, 0, read);
						I += read;
						c(sj() ? chunk : null, sj() ? read : 0, entry.M(), I);
					}
				}
				finally { input.Close(); }
			}
			output.dQ();
			x(index);
		}

		// 088's ZipComponentWriter.ProcessEntry: an entry extracted to its file (a directory made)
		protected internal virtual void ProcessEntry(int index)
		{
			ZipEntryBase entry = (ZipEntryBase)gnk[index];
			bool[] skip = new bool[1];
			P(index, skip);
			if (skip[0]) return;
			string path = entry.H();
			if ((entry.attributes & 16) != 0 || entry.M().EndsWith("/")) Directory.CreateDirectory(path);
			else
			{
				Y(path);
				goc = gpw.E(index).Nt();
				S(path, entry.M(), gpw.Open(index), entry.sc(), index, false, null);
			}
			x(index);
		}

		// 088's ZipComponentWriter.WriteTextEntry: a text entry (the manifest) extracted to path, the percent against length
		internal void S(string path, string text, string name, long length, int index, long time)
		{
			goc = length;
			Y(path);
			S(path, name, new ByteArraySource(Encode(text)), time, index, false, null);
		}

		// 088's ZipComponentWriter.Reset
		public virtual void ResetManifest()
		{
			CloseWriter();
			gnk.Clear();
			q = 0;
			h = false;
			C = "";
			gnw = null;
		}

		// 088's ZipComponentWriter.CloseSource: the archive read is let go
		protected internal override void CloseWriter()
		{
			gpw?.Close();
			gpw = null;
		}

		// 088's ZipComponentWriter.WriteArchive: the entries written to the caller's stream or the archive file
		public void WriteArchive()
		{
			if (u()) M(125, "Component is busy.");
			if (gnw == null && C.Equals("")) M(119, "A valid archive filename must be specified.");
			EnsureManifestEntries();
			q = 2;
			h = false;
			I = 0L;
			ZipOutput output = null;
			try
			{
				output = new ZipOutput(gnw ?? new FileByteSink(C));
				for (int i = 0; i < gnk.Count && !h; i++) WriteEntry(i, output);
				output.Finish();
			}
			catch (Exception ex) { F(ex); }
			finally
			{
				if (output != null && gnw == null) output.Close();
				q = 0;
			}
		}

		// 088's ZipComponentWriter.Extract: the entries loaded, then each extracted
		public void Extract()
		{
			if (u()) M(125, "Component is busy.");
			if (gnw == null && C.Equals("")) M(119, "A valid archive filename must be specified.");
			h = false;
			I = 0L;
			try
			{
				LoadManifestText();
				q = 2;
				for (int i = 0; i < gnk.Count && !h; i++) ProcessEntry(i);
			}
			catch (Exception ex) { F(ex); }
			finally
			{
				q = 0;
				CloseWriter();
			}
		}

		// 088's ZipComponentWriter.Encode: a text in the charset (UTF-8 when none is set)
		private byte[] Encode(string text) { return (charset.Equals("") ? Encoding.UTF8 : Encoding.GetEncoding(charset)).GetBytes(text); }
	}

	// 088's ArchiveEntry: the name in the archive (compressed name), its file on disk (decompressed name; JarArchiver keeps
	// the manifest text there), in-memory data or a source written instead of the file, DOS attributes, the time in
	// milliseconds since 1970
	internal abstract class ZipEntryBase
	{
		internal string compressedName = "", decompressedName = "", inputData;
		internal DataStream source;
		internal int attributes;
		internal long time = DateTimeOffset.Now.ToUnixTimeMilliseconds();

		protected ZipEntryBase() { }

		// an entry named path, its data read from source
		protected ZipEntryBase(string path, DataStream source)
		{
			compressedName = decompressedName = path;
			this.source = source;
		}

		// 088's ArchiveEntry.GetCompressedName / SetCompressedName
		public string M() { return compressedName; }
		public void Y(string value) { compressedName = value; }

		// 088's ArchiveEntry.GetDecompressedName / SetDecompressedName
		public string H() { return decompressedName; }
		public void q(string value) { decompressedName = value; }

		// 088's ArchiveEntry.SetAttributes
		public void u(int value) { attributes = value; }

		// 088's ArchiveEntry.SetInputData
		public void S(string value) { inputData = value; }

		// 088's ArchiveEntry.GetTimestamp
		public long sc() { return time; }
	}

	// 088's IChannelProxy: a zip entry begun with its header (eX), its data written (ms), then closed (dQ)
	internal interface IZipOutput
	{
		void eX(ZipEntryInfo entry);
		void ms(byte[] data, int offset, int count);
		void dQ();
	}

	// 088's ChannelHandle and ZipEntryHeader: an entry's header, written by ZipOutput or read by ZipReader
	internal sealed class ZipEntryInfo
	{
		internal string name;
		internal byte[] extra = new byte[0];
		internal int method, externalAttributes;
		internal DateTime time = DateTime.Now;
		internal long size, compressedSize, offset;
		internal uint crc;

		public ZipEntryInfo(string name) { this.name = name; }

		// 088's ChannelHandle.SetExtraField / SetMethod / SetCurrentTime / SetExternalAttributes
		public void dJ(byte[] value) { extra = value; }
		public void eh(int value) { method = value; }
		public void NG() { time = DateTime.Now; }
		public void dT(int value) { externalAttributes = value; }

		// 088's ZipEntryHeader.GetLength: the entry's data length
		public long Nt() { return size; }
	}

	// 088's ZipStreamWriter (APPNOTE: local headers, deflated or stored data, central directory and its end record; names in
	// UTF-8, flag bit 11; no ZIP64). Each entry is deflated into a temporary file first, so its header carries its sizes
	// and CRC-32.
	internal sealed class ZipOutput : IZipOutput
	{
		private static readonly uint[] crcTable = new uint[256];
		private readonly DataStream target;
		private readonly List<ZipEntryInfo> written = new List<ZipEntryInfo>();
		private long position;
		private ZipEntryInfo current;
		private FileStream buffer;
		private Stream compressor;
		private uint crc;

		// the CRC-32 table (APPNOTE 4.4.7, polynomial 0xEDB88320)
		static ZipOutput()
		{
			for (uint n = 0; n < 256; n++)
			{
				uint value = n;
				for (int k = 0; k < 8; k++) value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
				crcTable[n] = value;
			}
		}

		// 088's ZipStreamWriter(output, ...): the archive written to target
		public ZipOutput(DataStream target) { this.target = target; }

		// 088's ZipStreamWriter.PutNextEntry
		public void eX(ZipEntryInfo entry)
		{
			if (current != null) dQ();
			current = entry;
			entry.name = entry.name.Replace('\\', '/');
			entry.method = entry.method == 8 ? 8 : 0;
			entry.size = 0L;
			buffer = new FileStream(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
			compressor = entry.method == 8 ? new DeflateStream(buffer, CompressionLevel.Optimal, true) : buffer;
			crc = 0xFFFFFFFF;
		}

		// 088's ZipStreamWriter.Write
		public void ms(byte[] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			current.size += count;
			compressor.Write(data, offset, count);
		}

		// 088's ZipStreamWriter.CloseEntry: the local header, then the data
		public void dQ()
		{
			if (current.method == 8) compressor.Dispose();
			current.crc = crc ^ 0xFFFFFFFF;
			current.compressedSize = buffer.Length;
			current.offset = position;
			Out(Header(current, false));
			buffer.Position = 0L;
			byte[] chunk = new byte[4096];
			for (int read; (read = buffer.Read(chunk, 0, chunk.Length)) > 0;) Out(chunk, 0, read);
			buffer.Dispose();
			written.Add(current);
			current = null;
		}

		// 088's ZipStreamWriter.Finish: the central directory and its end record (APPNOTE 4.3.12, 4.3.16)
		public void Finish()
		{
			if (current != null) dQ();
			long start = position;
			foreach (ZipEntryInfo header in written) Out(Header(header, true));
			MemoryStream end = new MemoryStream();
			BinaryWriter w = new BinaryWriter(end);
			w.Write(0x06054b50);
			w.Write(0);
			w.Write((ushort)written.Count);
			w.Write((ushort)written.Count);
			w.Write((uint)(position - start));
			w.Write((uint)start);
			w.Write((ushort)0);
			Out(end.ToArray());
		}

		// 088's ZipStreamWriter.Close
		public void Close() { target.Close(); }

		// a local header (APPNOTE 4.3.7) or a central directory one (4.3.12); the time in MS-DOS form (4.4.6)
		private static byte[] Header(ZipEntryInfo h, bool central)
		{
			byte[] name = Encoding.UTF8.GetBytes(h.name);
			DateTime t = h.time.Year < 1980 ? new DateTime(1980, 1, 1) : h.time;
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(central ? 0x02014b50 : 0x04034b50);
			if (central) w.Write((ushort)20);
			w.Write((ushort)20);
			w.Write((ushort)0x800);
			w.Write((ushort)h.method);
			w.Write((uint)((t.Year - 1980) << 25 | t.Month << 21 | t.Day << 16 | t.Hour << 11 | t.Minute << 5 | t.Second / 2));
			w.Write(h.crc);
			w.Write((uint)h.compressedSize);
			w.Write((uint)h.size);
			w.Write((ushort)name.Length);
			w.Write((ushort)h.extra.Length);
			if (central)
			{
				w.Write(0);
				w.Write((ushort)0);
				w.Write((uint)h.externalAttributes);
				w.Write((uint)h.offset);
			}
			w.Write(name);
			w.Write(h.extra);
			return m.ToArray();
		}

		// 088's ZipStreamWriter.Out: bytes to the target, the position counted
		private void Out(byte[] data) { Out(data, 0, data.Length); }

		private void Out(byte[] data, int offset, int count)
		{
			target.AppendBytes(data, offset, count);
			position += count;
		}
	}

	// 088's ZipDirectory (reading only): an archive's entries, each header (E: P its name) and data (Open)
	internal sealed class ZipReader
	{
		private readonly ZipArchive archive;
		private readonly List<ZipEntryInfo> headers = new List<ZipEntryInfo>();

		// 088's ZipDirectory.Open: the central directory read
		public ZipReader(Stream source)
		{
			archive = new ZipArchive(source, ZipArchiveMode.Read, false);
			foreach (ZipArchiveEntry e in archive.Entries)
			{
				ZipEntryInfo header = new ZipEntryInfo(e.FullName);
				header.time = e.LastWriteTime.LocalDateTime;
				header.externalAttributes = e.ExternalAttributes;
				header.size = e.Length;
				headers.Add(header);
			}
		}

		// 088's ZipDirectory.Count
		public int Count() { return headers.Count; }

		// 088's ZipDirectory.GetName / GetFile
		public string P(int index) { return headers[index].name; }
		public ZipEntryInfo E(int index) { return headers[index]; }

		// 088's ZipDirectory.OpenEntry: the entry's data, inflated as it is read
		public DataStream Open(int index) { return new ZipEntryStream(archive.Entries[index].Open()); }

		// 088's ZipDirectory.Finish: the archive let go
		public void Close() { archive.Dispose(); }
	}

	// an archive entry's data stream
	internal sealed class ZipEntryStream : WrappedDataStream
	{
		public ZipEntryStream(Stream stream) : base(stream) { }
	}

	internal static partial class CryptoUtil
	{
		// 089's RandomBytes.A (088's CryptoFactory.ComputeMac): the HMAC of data under key, by the algorithm's name
		public static byte[] c(string name, byte[] key, byte[] data)
		{
			using (System.Security.Cryptography.HMAC hmac = (System.Security.Cryptography.HMAC)System.Security.Cryptography.CryptoConfig.CreateFromName(name))
			{
				hmac.Key = key;
				return hmac.ComputeHash(data);
			}
		}
	}
}
