using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

// The zip engine of ZipWriter and JarFile, as 088's (ZipEngine.cs, which follows PKWARE's APPNOTE: local
// headers, stored or deflated data, the central directory and its end record; names in UTF-8; no ZIP64, no encryption
// written) under 088's names: SeekableSource the archive read, ZipEntryHeader an entry's header, ZipDirectory the central
// directory, ZipStreamWriter the writer, IWriterCallback/WriterCallback its callback, EntrySelection/IEntrySelection the chosen entries, Histogram the indexes of a list.
namespace ODataProvider {
    /// <summary>088's SeekableSource: the archive read at any position (a caller's stream, a file, bytes). E closes only what
    /// it opened itself: a caller's stream is left open (ZipWriter rewinds it before E).</summary>
    internal sealed class SeekableSource {
        private readonly Stream stream;
        private readonly bool owned;

        // 088's SeekableSource(DataStream): a caller's stream, read whole first when it can't seek
        public SeekableSource(ByteSink input) {
            Stream inner = (Stream)input;
            if (inner != null && inner.CanSeek) {
                stream = inner;
            } else {
                MemoryStream copy = new MemoryStream();
                byte[] chunk = new byte[ArchiveProcessor.bufferSize];
                int read;
                while ((read = input.Read(chunk, 0, chunk.Length)) > 0) {
                    copy.Write(chunk, 0, read);
                }
                stream = copy;
                owned = true;
            }
        }

        // mode "r": the file opened for reading (others may still write it, as the update rewrites it)
        public SeekableSource(string path, string mode) {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            owned = true;
        }

        // 088's SeekableSource(byte[])
        public SeekableSource(byte[] data) {
            stream = new MemoryStream(data, false);
            owned = true;
        }

        // 088's SeekableSource.Seek
        public void d(long position) { stream.Position = position; }

        // 088's SeekableSource.Read
        public int Read(byte[] data, int offset, int count) { return stream.Read(data, offset, count); }

        // 088's SeekableSource.Length
        public long Length() { return stream.Length; }

        // 088's SeekableSource.Close
        public void E() {
            if (owned) {
                stream.Dispose();
            }
        }
    }

    /// <summary>088's ZipEntryHeader: an entry's header, read from a central directory or written by ZipStreamWriter (APPNOTE 4.3.7,
    /// 4.3.12). The short names are the fields ZipWriter reads into its UpdateEntry.</summary>
    internal sealed class ZipEntryHeader {
        // the name
        internal string s = "";
        // the time in milliseconds since 1970 (0 for none)
        internal long w;
        // the offset of the local header (UpdateEntry's data offset: -1 while the entry is in no archive)
        internal long Q;
        // the uncompressed size (UpdateEntry's declared size)
        internal long M;
        // the DOS attributes (the low byte of the external attributes)
        internal int D;
        // general purpose flag bit 0: the entry is encrypted (UpdateEntry's pax-header flag, ZipWriter's IsEncrypted)
        internal bool t;
        // the compressed size (UpdateEntry's size)
        internal long H;
        internal long crc;
        // the bytes the entry takes in the archive: local header, data and data descriptor
        internal long stored;
        internal int method;
        internal int flags;
        internal int madeBy = 20;
        internal uint dosTime;
        internal uint externalAttributes;
        internal byte[] extra = new byte[0];

        public ZipEntryHeader Copy() { return (ZipEntryHeader)MemberwiseClone(); }

        // 088's ZipEntryHeader.GetLength (JarFile's H.H(i).mB()): the data's length
        public long mB() { return M; }
    }

    // 088's IWriterCallback: what ZipStreamWriter asks of its component (the archive's bytes when it has no output, a file's data as it is
    // read, a file's data stream, whether the run is cancelled)
    internal interface IWriterCallback {
        void WriteBuffer(byte[] buffer, int offset, int count);
        void WriteChunk(int index, byte[] buffer, int offset, int count);
        ByteSink OpenEntry(int index);
        bool IsCancelled();
    }

    // 088's WriterCallback: ZipWriter's WriteBlock, its WriteEntryBlock (the data only with "writetoprogressevent"; the bytes
    // counted either way), its OpenEntryStream
    internal sealed class WriterCallback : IWriterCallback {
        private readonly ZipWriter owner;

        public WriterCallback(ZipWriter owner) { this.owner = owner; }

        public void WriteBuffer(byte[] buffer, int offset, int count) { owner.WriteBlock(buffer, offset, count); }

        public void WriteChunk(int index, byte[] buffer, int offset, int count) {
            owner.bytesProcessed += count;
            if (owner.IsStreamEnabled()) {
                owner.WriteEntryBlock(index, buffer, offset, count);
            } else {
                owner.WriteEntryBlock(index, null, 0, 0);
            }
        }

        public ByteSink OpenEntry(int index) { return owner.OpenEntryStream(index); }

        public bool IsCancelled() { return owner.cancelled; }
    }

    // 088's EntrySelection as ZipDirectory reads it: which entries the update keeps, and their component
    internal interface IEntrySelection {
        ZipWriter Owner { get; }
        bool IsSelected(int index);
    }

    // 088's EntrySelection: ex marks one entry, R all, S hands the choice to the component (ZipWriter's guc)
    internal sealed class EntrySelection : IEntrySelection {
        private readonly ZipWriter owner;
        private readonly bool[] selected;

        public EntrySelection(ZipWriter owner) { this.owner = owner; selected = new bool[owner.O.Count]; }

        public ZipWriter Owner { get { return owner; } }

        public void ex(int index, bool value) { selected[index] = value; }

        public void R() { for (int i = 0; i < selected.Length; i++) selected[i] = true; }

        public void S() { owner.guc = (bool[])selected.Clone(); }

        public bool IsSelected(int index) { return index < selected.Length && selected[index]; }
    }

    // 088's RawBuffer: a list of indexes (ZipWriter's entries of size 0): g(object) adds one, o whether none, X the count,
    // g(int) the one at a place
    internal sealed class Histogram {
        private readonly List<int> items = new List<int>();

        public void g(object value) { items.Add((int)value); }
        public bool o() { return items.Count == 0; }
        public int X() { return items.Count; }
        public int g(int index) { return items[index]; }
    }

    // 088's FileWriter2: a file opened for writing (mode "rw": read and write, made when missing)
    internal sealed class FileStreamWriter : ByteSink {
        public FileStreamWriter(SchemaPath file, string mode) : base(new FileStream(file.Z(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read)) {
        }

        // The token cache file's writer (OAuthClient.WriteFile): "w" creates the file anew, "a" appends
        public FileStreamWriter(string path, string mode) : base(new FileStream(path, mode == "a" ? FileMode.Append : FileMode.Create, FileAccess.Write)) {
        }

        // Bytes written
        public void v(byte[] data, int offset, int count) { w.Write(data, offset, count); }

        // Closed
        public void d() { Close(); }
    }

    /// <summary>088's ZipDirectory: N reads an archive's central directory (APPNOTE 4.3.16, 4.3.12), Open gives an entry's data
    /// (stored or deflated); C(selection, index) adds an entry of size 0 and N(selection, tempPath, input) rebuilds the archive
    /// with the chosen entries: those in it copied as they are, the new ones (no data offset yet, or added) written.</summary>
    internal sealed class ZipDirectory {
        private readonly List<ZipEntryHeader> headers = new List<ZipEntryHeader>();
        private readonly List<int> added = new List<int>();
        private SeekableSource source;

        // 088's ZipDirectory.Open; the password is not needed to read the directory (no entry is decrypted here)
        public void N(SeekableSource input, string password) {
            source = input;
            headers.Clear();
            added.Clear();
            long length = input.Length();
            if (length == 0L) {
                return;
            }
            int tail = (int)Math.Min(length, 65557L);
            byte[] end = ReadAt(length - tail, tail);
            int at = tail - 22;
            while (at >= 0 && U32(end, at) != 0x06054b50) {
                at--;
            }
            if (at < 0) {
                throw new IOException("Not a zip archive.");
            }
            int count = U16(end, at + 10);
            byte[] cd = ReadAt(U32(end, at + 16), (int)U32(end, at + 12));
            for (int i = 0, p = 0; i < count; i++) {
                if (U32(cd, p) != 0x02014b50) {
                    throw new IOException("Bad central directory.");
                }
                ZipEntryHeader h = new ZipEntryHeader();
                h.madeBy = U16(cd, p + 4);
                h.flags = U16(cd, p + 8);
                h.t = (h.flags & 1) != 0;
                h.method = U16(cd, p + 10);
                h.dosTime = U32(cd, p + 12);
                h.w = FromDos(h.dosTime);
                h.crc = U32(cd, p + 16);
                h.H = U32(cd, p + 20);
                h.M = U32(cd, p + 24);
                int n = U16(cd, p + 28), x = U16(cd, p + 30), c = U16(cd, p + 32);
                h.externalAttributes = U32(cd, p + 38);
                h.D = (int)(h.externalAttributes & 0xFF);
                h.Q = U32(cd, p + 42);
                h.s = ((h.flags & 0x800) != 0 ? Encoding.UTF8 : Encoding.Latin1).GetString(cd, p + 46, n);
                h.extra = new byte[x];
                Array.Copy(cd, p + 46 + n, h.extra, 0, x);
                p += 46 + n + x + c;
                byte[] local = ReadAt(h.Q, 30);
                h.stored = 30 + U16(local, 26) + U16(local, 28) + h.H;
                if ((h.flags & 8) != 0) {
                    // the data descriptor, with or without its signature (APPNOTE 4.3.9)
                    h.stored += U32(ReadAt(h.Q + h.stored, 4), 0) == 0x08074b50 ? 16 : 12;
                }
                headers.Add(h);
            }
        }

        // 088's ZipDirectory.SetSource
        public void C(SeekableSource input) { source = input; }

        // 088's ZipDirectory.Finish: the source let go (its owner closes it)
        public void C() { source = null; }

        // 088's ZipDirectory.Count
        public int N() { return headers.Count; }

        // 088's ZipDirectory.GetEntry
        public ZipEntryHeader N(int index) { return headers[index]; }

        // 088's ZipDirectory.GetName (JarFile's H.o)
        public string o(int index) { return headers[index].s; }

        // 088's ZipDirectory.GetFile (JarFile's H.H)
        public ZipEntryHeader H(int index) { return headers[index]; }

        // 088's ZipDirectory.OpenEntry: an entry's data, read whole from the source, inflated as it is read
        public ByteSink Open(int index) {
            ZipEntryHeader h = headers[index];
            byte[] local = ReadAt(h.Q, 30);
            byte[] data = ReadAt(h.Q + 30 + U16(local, 26) + U16(local, 28), (int)h.H);
            if (h.method == 0) {
                return new ByteArrayStream(data);
            }
            if (h.method != 8) {
                throw new IOException("Unsupported compression method " + h.method + ": " + h.s);
            }
            return (ByteSink)(Stream)new System.IO.Compression.DeflateStream(new MemoryStream(data), CompressionMode.Decompress);
        }

        // 088's ZipDirectory.AddFile: an entry of size 0 (a directory, an empty file) that N writes
        public void C(IEntrySelection selection, int index) {
            added.Add(index);
        }

        // 088's ZipDirectory.Write: the archive rebuilt in a temporary file under tempPath and copied to the component's
        // output stream, archive file or, with neither, its progress event. A chosen entry in the archive (its data offset
        // is a header's) is copied, a new one written from its stream or file; a chosen entry of size 0 only when C added
        // it. Once the archive is written, the entries follow it; one left out is in none (data offset -1).
        public void N(IEntrySelection selection, string tempPath, SeekableSource input) {
            ZipWriter owner = selection.Owner;
            WriterCallback callback = new WriterCallback(owner);
            string folder = string.IsNullOrEmpty(tempPath) ? Path.GetTempPath() : tempPath;
            using (FileStream temp = new FileStream(Path.Combine(folder, Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose)) {
                ZipStreamWriter writer = new ZipStreamWriter((ByteSink)(Stream)temp, callback, tempPath);
                List<ZipEntryHeader> written = new List<ZipEntryHeader>();
                writer.K();
                for (int i = 0; i < owner.O.Count; i++) {
                    TarEntry entry = (TarEntry)owner.O[i];
                    ZipEntryHeader h = null;
                    long size = entry.GetEffectiveSize();
                    if (selection.IsSelected(i) && !owner.cancelled && (size != 0L || added.Contains(i))) {
                        ZipEntryHeader old = headers.Find(x => x != null && entry.GetDataOffset() != -1L && x.Q == entry.GetDataOffset());
                        if (old != null && !added.Contains(i)) {
                            h = writer.Copy(input, old);
                        } else {
                            string file = entry.GetFileName();
                            long time = entry.GetModifiedTime() != 0L ? entry.GetModifiedTime() : DateTimeTicks.E(new SchemaPath(file).X());
                            h = writer.i(callback, entry.ResolveDataStream() == null && new SchemaPath(file).uy(), i, entry.GetLinkName(), entry.GetUserId(), entry.ResolveDataStream(), size, time);
                        }
                    }
                    written.Add(h);
                }
                writer.u();
                if (owner.cancelled) {
                    return;
                }
                Stream target = owner.outputStream != null ? (Stream)owner.outputStream : owner.archiveName.Equals("") ? null : new FileStream(owner.archiveName, FileMode.Create, FileAccess.Write, FileShare.Read);
                temp.Position = 0L;
                byte[] chunk = new byte[ArchiveProcessor.bufferSize];
                int read;
                while ((read = temp.Read(chunk, 0, chunk.Length)) > 0) {
                    if (target != null) {
                        target.Write(chunk, 0, read);
                    } else {
                        callback.WriteBuffer(chunk, 0, read);
                    }
                }
                if (target != null && owner.outputStream == null) {
                    target.Dispose();
                } else if (target != null) {
                    target.Flush();
                }
                headers.Clear();
                for (int i = 0; i < written.Count; i++) {
                    ZipEntryHeader h = written[i];
                    TarEntry entry = (TarEntry)owner.O[i];
                    entry.SetDataOffset(h == null ? -1L : h.Q);
                    entry.SetDeclaredSize(h == null ? -1L : h.M);
                    entry.SetSize(h == null ? 0L : h.H);
                    entry.SetPaxHeader(h != null && h.t);
                    if (h != null) {
                        headers.Add(h);
                    }
                }
                added.Clear();
            }
        }

        private byte[] ReadAt(long position, int count) {
            byte[] data = new byte[count];
            source.d(position);
            for (int done = 0, n; done < count; done += n) {
                if ((n = source.Read(data, done, count - done)) <= 0) {
                    throw new EndOfStreamException("Unexpected end of the zip archive.");
                }
            }
            return data;
        }

        internal static int U16(byte[] b, int at) { return b[at] | b[at + 1] << 8; }

        internal static uint U32(byte[] b, int at) { return (uint)(b[at] | b[at + 1] << 8 | b[at + 2] << 16 | b[at + 3] << 24); }

        // an MS-DOS date and time (APPNOTE 4.4.6, local time) in milliseconds since 1970; 0 when it is no date
        internal static long FromDos(uint value) {
            try {
                DateTime t = new DateTime((int)(value >> 25) + 1980, (int)(value >> 21) & 15, (int)(value >> 16) & 31, (int)(value >> 11) & 31, (int)(value >> 5) & 63, (int)(value & 31) * 2, DateTimeKind.Local);
                return new DateTimeOffset(t).ToUnixTimeMilliseconds();
            } catch (ArgumentException) {
                return 0L;
            }
        }

        internal static uint ToDos(DateTime t) {
            if (t.Year < 1980) {
                t = new DateTime(1980, 1, 1);
            }
            return (uint)((t.Year - 1980) << 25 | t.Month << 21 | t.Day << 16 | t.Hour << 11 | t.Minute << 5 | t.Second / 2);
        }
    }

    /// <summary>088's ZipStreamWriter: the zip writer to a stream, a file or, with neither, the callback's WriteBuffer. Each
    /// entry's data is deflated into a temporary file under tempPath first, so its local header carries its sizes and CRC-32
    /// (CrcTables.hes). As JarFile's IStreamController it is 087's ZipOutputWrapper: SetFilter puts the next entry, WriteBuffer
    /// writes its data, Begin closes it.</summary>
    internal sealed class ZipStreamWriter : IStreamController {
        private readonly ByteSink stream;
        private readonly IWriterCallback callback;
        private readonly string tempPath;
        private readonly List<ZipEntryHeader> written = new List<ZipEntryHeader>();
        private long position;
        private ZipEntryHeader current;
        private FileStream buffer;
        private Stream compressor;
        private uint crc;
        private string comment = "";
        private CompressionLevel level = CompressionLevel.Optimal;

        public ZipStreamWriter(ByteSink output, IWriterCallback callback, string tempPath) : this(callback, tempPath) { stream = output; }

        public ZipStreamWriter(IWriterCallback callback, string tempPath) {
            this.callback = callback;
            this.tempPath = string.IsNullOrEmpty(tempPath) ? Path.GetTempPath() : tempPath;
        }

        // 088's ZipStreamWriter.Begin
        public void K() { position = 0L; }

        // 088's ZipStreamWriter.PutNextEntry
        public void SetFilter(IStreamFilter entry) {
            if (current != null) {
                Begin();
            }
            current = new ZipEntryHeader();
            current.s = entry.Name.Replace('\\', '/');
            current.method = entry.Method == 8 ? 8 : 0;
            current.flags = 0x800;
            current.extra = entry.Extra ?? new byte[0];
            current.externalAttributes = (uint)entry.Attributes;
            current.D = entry.Attributes & 0xFF;
            current.dosTime = ZipDirectory.ToDos(entry.Time == default(DateTime) ? DateTime.Now : entry.Time);
            current.w = ZipDirectory.FromDos(current.dosTime);
            buffer = new FileStream(Path.Combine(tempPath, Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            compressor = current.method == 8 ? new System.IO.Compression.DeflateStream(buffer, level, true) : (Stream)buffer;
            crc = 0xFFFFFFFF;
        }

        // 088's ZipStreamWriter.Write
        public void WriteBuffer(byte[] data, int offset, int count) {
            for (int i = offset; i < offset + count; i++) {
                crc = CrcTables.hes[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            current.M += count;
            compressor.Write(data, offset, count);
        }

        // 088's ZipStreamWriter.CloseEntry
        public void Begin() {
            if (current.method == 8) {
                compressor.Dispose();
            }
            current.crc = crc ^ 0xFFFFFFFF;
            current.H = buffer.Length;
            current.Q = position;
            Out(LocalHeader(current));
            buffer.Position = 0L;
            byte[] chunk = new byte[ArchiveProcessor.bufferSize];
            int read;
            while ((read = buffer.Read(chunk, 0, chunk.Length)) > 0) {
                Out(chunk, 0, read);
            }
            buffer.Dispose();
            current.stored = position - current.Q;
            written.Add(current);
            current = null;
        }

        // 088's ZipStreamWriter.WriteEntry: ZipWriter's entry (a directory without data, else its stream's data or its file's,
        // told to the callback chunk by chunk); size, its length beforehand, is not needed: the entry is written anew
        public ZipEntryHeader i(IWriterCallback owner, bool isDirectory, int index, string name, int attributes, ByteSink data, long size, long modifiedTime) {
            bool directory = isDirectory || (data == null && (attributes & 16) != 0);
            IStreamFilter entry = new IStreamFilter(directory && !name.EndsWith("/") && !name.EndsWith("\\") ? name + "/" : name);
            entry.A(8);
            entry.Time = new DateTime(modifiedTime);
            entry.AQ(attributes);
            SetFilter(entry);
            if (!directory) {
                ByteSink input = data ?? owner.OpenEntry(index);
                try {
                    byte[] chunk = new byte[ArchiveProcessor.bufferSize];
                    int read;
                    while (!owner.IsCancelled() && (read = input.Read(chunk, 0, chunk.Length)) > 0) {
                        WriteBuffer(chunk, 0, read);
                        owner.WriteChunk(index, chunk, 0, read);
                    }
                } finally {
                    if (data == null) {
                        input.hV();
                    }
                }
            }
            ZipEntryHeader header = current;
            Begin();
            return header;
        }

        // 088's ZipStreamWriter.CopyEntry: an entry of an older archive copied as it is, at its new offset
        public ZipEntryHeader Copy(SeekableSource input, ZipEntryHeader old) {
            ZipEntryHeader h = old.Copy();
            h.Q = position;
            input.d(old.Q);
            byte[] chunk = new byte[ArchiveProcessor.bufferSize];
            for (long left = old.stored; left > 0L;) {
                int read = input.Read(chunk, 0, (int)Math.Min(chunk.Length, left));
                if (read <= 0) {
                    throw new EndOfStreamException("Unexpected end of the zip archive.");
                }
                Out(chunk, 0, read);
                left -= read;
            }
            written.Add(h);
            return h;
        }

        // 088's ZipStreamWriter.Finish: the central directory and its end record (APPNOTE 4.3.12, 4.3.16)
        public void u() {
            if (current != null) {
                Begin();
            }
            long start = position;
            foreach (ZipEntryHeader h in written) {
                byte[] name = Encoding.UTF8.GetBytes(h.s);
                MemoryStream m = new MemoryStream();
                BinaryWriter w = new BinaryWriter(m);
                w.Write(0x02014b50);
                w.Write((ushort)h.madeBy);
                Fields(w, h, name);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write(h.externalAttributes);
                w.Write((uint)h.Q);
                w.Write(name);
                w.Write(h.extra);
                Out(m.ToArray());
            }
            byte[] note = Encoding.UTF8.GetBytes(comment);
            MemoryStream e = new MemoryStream();
            BinaryWriter end = new BinaryWriter(e);
            end.Write(0x06054b50);
            end.Write(0);
            end.Write((ushort)written.Count);
            end.Write((ushort)written.Count);
            end.Write((uint)(position - start));
            end.Write((uint)start);
            end.Write((ushort)note.Length);
            end.Write(note);
            Out(e.ToArray());
        }

        // 088's ZipStreamWriter.Close
        public void S() {
            if (stream != null) {
                stream.hV();
            }
        }

        // 087's ZipOutputWrapper.Close: the central directory written
        public void Finish() { u(); }

        // 087's ZipOutputWrapper.Flush: the output closed
        public void Commit() { S(); }

        // 087's ZipOutputWrapper.SetLabel: the archive's comment
        public void SetName(string name) { comment = name ?? ""; }

        // 087's ZipOutputWrapper.SetCount: the offset at which the archive starts in its output (data before it)
        public void SetLength(long length) { position = length; }

        // 087's ZipOutputWrapper.SetPriority: one byte of the entry's data
        public void SetMode(int mode) { WriteBuffer(new byte[] { (byte)mode }, 0, 1); }

        // 087's ZipOutputWrapper.SetEnabled: ZIP64; this writer writes none
        public void SetEnabled(bool enabled) {
            if (enabled) {
                throw new NotSupportedException("ZIP64 is not written.");
            }
        }

        // 087's ZipOutputWrapper.SetTimeout: the deflate level of the next entries (0 none, 1 fastest, else optimal)
        public void SetTimeout(int timeout) { level = timeout == 0 ? CompressionLevel.NoCompression : timeout == 1 ? CompressionLevel.Fastest : CompressionLevel.Optimal; }

        // 087's ZipOutputWrapper.SetVerbose: nothing to switch, each entry is held whole in its temporary file
        public void SetBuffered(bool buffered) { }

        private static byte[] LocalHeader(ZipEntryHeader h) {
            byte[] name = Encoding.UTF8.GetBytes(h.s);
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(0x04034b50);
            Fields(w, h, name);
            w.Write(name);
            w.Write(h.extra);
            return m.ToArray();
        }

        // the fields local and central headers share, from "version needed" to the extra field's length
        private static void Fields(BinaryWriter w, ZipEntryHeader h, byte[] name) {
            w.Write((ushort)20);
            w.Write((ushort)h.flags);
            w.Write((ushort)h.method);
            w.Write(h.dosTime);
            w.Write((uint)h.crc);
            w.Write((uint)h.H);
            w.Write((uint)h.M);
            w.Write((ushort)name.Length);
            w.Write((ushort)h.extra.Length);
        }

        private void Out(byte[] data) { Out(data, 0, data.Length); }

        private void Out(byte[] data, int offset, int count) {
            if (stream != null) {
                stream.Write(data, offset, count);
            } else {
                callback.WriteBuffer(data, offset, count);
            }
            position += count;
        }
    }
}
