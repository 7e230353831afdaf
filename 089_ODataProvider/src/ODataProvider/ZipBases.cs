using System;
using System.IO;
using System.Text;

// The bases of ZipWriter and JarFile (src/ODataProvider), 089's twins of 088's ZipArchiveWriter and JarOutputStream
// (JarOS.cs), whose bases ZipComponent and ZipComponentWriter are in 088_DataAccess/src/ZipComponents.cs. 089 holds the
// readable form of these bases: ArchiveExtractor2 has the same steps under other names (its RunExtraction is ZipWriter's
// UpdateEntries: BeginRun, PrepareOutput, the filtered selection, FinishRun; its abstract Test/BeginRun/PrepareOutput/
// FinishRun/ExtractEntry and virtual ExtractAll/ExtractTo/ClearState are the members ZipWriter and JarFile override under
// their own names), so both bases derive from it and join their names to its members.
namespace ODataProvider {
    // 088's IZipEventSink (ZipArchiveWriter's listener): the archive events ArchiveProcessor raises on its callbacks; a
    // file's error goes through ICommandBase.rY (ArchiveProcessor.ConfirmError)
    internal interface IZipEventSink : ICommandBase {
    }

    // 088's IJarEventSink (JarOutputStream's listener)
    internal interface IJarEventSink : ICommandBase {
    }

    /// <summary>ZipWriter's base (088's ZipComponent): ArchiveExtractor2 under the names ZipWriter calls and overrides.</summary>
    internal abstract class ZipComponent : ArchiveExtractor2 {
        protected ZipComponent(object owner) : base(owner) {
        }

        // ArchiveExtractor2.entries
        protected internal ObjectList2 O { get { return entries; } }

        // ArchiveExtractor2.skipFlags (true: the entry is written; PrepareExtraction fills it, EntrySelection.S sets it)
        protected internal bool[] guc { get { return skipFlags; } set { skipFlags = value; } }

        // ArchiveExtractor2.entryPattern (the "|"-separated names left out)
        protected internal string gud { get { return entryPattern; } }

        // ArchiveExtractor2.options (the excluded attributes)
        protected internal int w { get { return options; } }

        // ArchiveExtractor2.IsEntryNameSafe
        protected internal bool Z(int index) { return IsEntryNameSafe(index); }

        // ArchiveExtractor2.CheckInputFile (true: the file can't be read, so the entry is skipped)
        protected internal bool S(string fileName, int index) { return CheckInputFile(fileName, index); }

        // ArchiveExtractor2.IsDirectoryPath (ZipWriter hands the result to GetAttributes as isDirectory)
        protected internal bool Tf(string path) { return IsDirectoryPath(path); }

        // ArchiveExtractor2.MatchesAny
        protected internal bool i(string path, string patterns, bool resolveFolders) { return MatchesAny(path, patterns, resolveFolders); }

        // ArchiveExtractor2.IsOverwriteAll, the ExtractFilesOnly setting: files only, so no directory entry is added
        protected internal bool d() { return IsOverwriteAll(); }

        // ArchiveProcessor.ToArchiveSeparators (ArchiveExtractor2's void one of that name sets the base folder)
        protected internal new string ToArchiveSeparators(string path) { return ((ArchiveProcessor)this).ToArchiveSeparators(path); }

        // ArchiveExtractor2.Test: a new archive written from the entries (088's ZipComponent.WriteArchive)
        public override void Test() { SaveArchive(); }
        public abstract void SaveArchive();

        // ArchiveExtractor2.BeginRun: the archive opened and its entries loaded (088's OpenArchive)
        public override void BeginRun() { BeginWrite(); }
        public abstract void BeginWrite();

        // ArchiveExtractor2.PrepareOutput (088's PrepareWriter)
        protected internal override void PrepareOutput() { PrepareStream(); }
        protected internal abstract void PrepareStream();

        // ArchiveExtractor2.FinishRun (088's FinishWriter)
        protected internal override void FinishRun() { FinishWrite(); }
        protected internal abstract void FinishWrite();

        // ArchiveExtractor2.ExtractEntry (088's OnEntryAdded)
        protected internal override void ExtractEntry(int index) { OnEntryWritten(index); }
        protected internal abstract void OnEntryWritten(int index);

        // ArchiveExtractor2.ExtractAll (088's Save)
        public override void ExtractAll() { ClearEntries(); }
        public virtual void ClearEntries() { base.ExtractAll(); }

        // ArchiveExtractor2.ExtractTo (088's SaveAs)
        public override void ExtractTo(string pattern) { SaveArchiveAs(pattern); }
        public virtual void SaveArchiveAs(string pattern) { base.ExtractTo(pattern); }

        // ArchiveExtractor2.ClearState (088's Reset)
        public override void ClearState() { ResetWriter(); }
        public virtual void ResetWriter() { base.ClearState(); }
    }

    /// <summary>JarFile's base (088's ZipComponentWriter): ArchiveExtractor2 under the names JarFile calls and overrides.
    /// EnsureManifestEntries writes the archive (each chosen entry through WriteEntry to a ZipStreamWriter), LoadManifestText opens it
    /// and loads its entries (H, its central directory), and an extraction (ArchiveExtractor2.ExtractAll) writes each entry's
    /// data through WriteEntryData to its file. Entries keep their time in milliseconds since 1970, as SchemaPath.W sets it.</summary>
    internal abstract class ZipComponentWriter : ArchiveExtractor2, IWriterCallback {
        // 088's ZipComponentWriter.entryInfo: the archive's central directory
        protected internal ZipDirectory H;

        private SeekableSource source;

        protected ZipComponentWriter(object events, object owner) : base(owner) {
            callbacks = events as ICommandBase;
        }

        // ArchiveExtractor2.entries
        protected internal ObjectList2 O { get { return entries; } }

        // ArchiveProcessor.ToArchiveSeparators (ArchiveExtractor2's void one of that name sets the base folder)
        protected internal new string ToArchiveSeparators(string path) { return ((ArchiveProcessor)this).ToArchiveSeparators(path); }

        // ArchiveExtractor2.Test
        public override void Test() { EnsureManifestEntries(); }

        // 088's ZipComponentWriter.WriteArchive (with EnsureManifestEntries' place): the chosen entries written to the output
        // stream, the archive file or, with neither, the progress event, as ZipWriter.SaveArchive writes
        public virtual void EnsureManifestEntries() {
            ZipStreamWriter writer = null;
            try {
                if (!PrepareExtraction()) {
                    return;
                }
                state = 2;
                writer = outputStream != null ? new ZipStreamWriter(outputStream, this, "") : archiveName.Equals("") ? new ZipStreamWriter(this, "") : new ZipStreamWriter(new FileStreamWriter(new SchemaPath(archiveName), "rw"), this, "");
                writer.K();
                for (int i = 0; i < O.Count; i++) {
                    if (skipFlags[i] && !cancelled) {
                        WriteEntry(i, writer);
                    }
                }
                if (!cancelled) {
                    writer.u();
                }
                if (outputStream == null || closeStreamAfterCompress) {
                    writer.S();
                }
            } catch (Exception ex) {
                try {
                    if (writer != null && (outputStream == null || closeStreamAfterCompress)) {
                        writer.S();
                    }
                } catch (Exception) {
                }
                state = 0;
                RethrowError(ex);
            }
            state = 0;
            if (cancelled && deleteOnAbort && !archiveName.Equals("")) {
                try {
                    new SchemaPath(archiveName).v();
                } catch (Exception) {
                }
            }
        }

        // ArchiveExtractor2.BeginRun
        public override void BeginRun() { LoadManifestText(); }

        // 088's ZipComponentWriter.ReadManifest: the archive opened, its entries loaded, the source closed again (as
        // ZipWriter.BeginWrite)
        public virtual void LoadManifestText() {
            if (IsBusy()) {
                Fail(125, "Component is busy.");
            }
            state = 1;
            try {
                ReleaseResources();
                H = new ZipDirectory();
                H.N(OpenSource(), "");
                O.Clear();
                for (int i = 0; i < H.N(); i++) {
                    ZipEntryHeader header = H.N(i);
                    AddNewEntry();
                    TarEntry entry = (TarEntry)O[i];
                    entry.SetLinkName(header.s);
                    entry.SetFileName(ToNativeSeparators(header.s));
                    entry.SetUserId(header.D);
                    entry.SetDataOffset(header.Q);
                    entry.SetDeclaredSize(header.M);
                    entry.SetSize(header.H);
                    entry.SetPaxHeader(header.t);
                    entry.SetModifiedTime(header.w);
                }
                FinishRun();
            } catch (Exception ex) {
                O.Clear();
                ResetState();
                RethrowError(ex);
            }
        }

        // ArchiveExtractor2.PrepareOutput (088's PrepareWriter): the source opened again for the loaded directory
        protected internal override void PrepareOutput() {
            if (H == null) {
                H = new ZipDirectory();
                H.N(OpenSource(), "");
            } else {
                H.C(OpenSource());
            }
        }

        // ArchiveExtractor2.FinishRun (088's FinishWriter)
        protected internal override void FinishRun() {
            CloseSource();
            if (H != null) {
                H.C();
            }
        }

        // ArchiveProcessor.ReleaseResources (088's CloseWriter)
        protected internal override void ReleaseResources() {
            H = null;
            CloseSource();
        }

        // ArchiveExtractor2.ExtractEntry
        protected internal override void ExtractEntry(int index) { WriteEntryData(index); }

        // 088's ZipComponentWriter.ProcessEntry: the entry's data written to its file under the base folder (a directory made),
        // or to its stream when one is set
        protected internal virtual void WriteEntryData(int index) {
            TarEntry entry = (TarEntry)O[index];
            WriteEntryFile(entry.GetFileName(), entry.GetLinkName(), H.Open(index), entry.GetModifiedTime(), index, entry.GetSourceStream());
        }

        // 088's ZipComponentWriter.WriteTextEntry: a text (JarFile's manifest) written as an entry's data to path, the percent
        // counted against length
        protected internal void S(string path, string text, string name, long length, int index, ByteSink target) {
            totalSize = length;
            byte[] data = encodingName.Equals("") ? StringHelper.WM(text) : Encoding.GetEncoding(encodingName).GetBytes(text);
            WriteEntryFile(path, name, new ByteArrayStream(data), ((TarEntry)O[index]).GetModifiedTime(), index, target);
        }

        // ArchiveExtractor2.ClearState (088's ZipComponentWriter.Reset)
        public override void ClearState() { ResetManifest(); }
        public virtual void ResetManifest() { base.ClearState(); }

        // 088's ZipComponentWriter.WriteEntry: a directory (attribute 16) bare, else its stream's or its file's data
        protected internal virtual void WriteEntry(int index, IStreamController output) {
            TarEntry entry = (TarEntry)O[index];
            bool[] skip = new bool[1];
            RequestEntryDecision(index, skip);
            if (skip[0]) {
                return;
            }
            bool directory = (entry.GetUserId() & 16) != 0;
            string name = entry.GetLinkName();
            string file = entry.GetFileName();
            IStreamFilter header = new IStreamFilter(directory && !name.EndsWith("/") ? name + "/" : name);
            header.A(compressionLevel == 0 ? 0 : 8);
            header.Time = entry.GetModifiedTime() != 0L ? DateTimeOffset.FromUnixTimeMilliseconds(entry.GetModifiedTime()).LocalDateTime : File.Exists(file) ? File.GetLastWriteTime(file) : DateTime.Now;
            header.AQ(entry.GetUserId());
            output.SetFilter(header);
            ByteSink data = entry.ResolveDataStream();
            if (data == null && !directory && file.Length > 0) {
                data = new FileInputStream(file);
            }
            if (data != null) {
                try {
                    byte[] chunk = new byte[bufferSize];
                    int read;
                    while (!cancelled && (read = data.Read(chunk, 0, chunk.Length)) > 0) {
                        output.WriteBuffer(chunk, 0, read);
                        bytesProcessed += read;
                        ReportProgress(null, 0, name, bytesProcessed);
                    }
                } finally {
                    data.hV();
                }
            }
            output.Begin();
            NotifyEntryStarted(index);
        }

        // 088's WriterCallback.WriteBuffer (ZipArchiveWriter.WriteBuffer): with no output the archive's bytes go to the
        // progress event
        void IWriterCallback.WriteBuffer(byte[] buffer, int offset, int count) {
            byte[] copy = new byte[count];
            Array.Copy(buffer, offset, copy, 0, count);
            ReportProgress(copy, count, archiveName, bytesProcessed);
        }

        // 088's WriterCallback.WriteChunk (ZipStreamWriter.i's entries only; JarFile writes through IStreamController)
        void IWriterCallback.WriteChunk(int index, byte[] buffer, int offset, int count) {
            bytesProcessed += count;
        }

        // 088's WriterCallback.OpenEntry
        ByteSink IWriterCallback.OpenEntry(int index) { return new FileInputStream(((TarEntry)O[index]).GetFileName()); }

        // the archive (the caller's stream, else the file) opened once for reading
        private SeekableSource OpenSource() {
            if (source == null) {
                if (archiveStream != null) {
                    source = new SeekableSource(archiveStream);
                } else {
                    if (archiveName.Equals("")) {
                        Fail(119, "A valid archive filename must be specified.");
                    }
                    source = new SeekableSource(archiveName, "r");
                }
            }
            return source;
        }

        private void CloseSource() {
            if (source != null) {
                source.E();
                source = null;
            }
        }
    }

    internal static partial class DateTimeTicks {
        // 088's DateUtil.ConvertTime: milliseconds since 1970 (a file's time, a zip header's time) as local ticks
        public static long E(long millis) { return DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.Ticks; }
    }

    internal sealed partial class SchemaPath {
        // 088's TempFile.LastModified: the last write time in milliseconds since 1970, 0 where nothing is
        public long X() { return File.Exists(path) || Directory.Exists(path) ? new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0L; }
    }

    // 088's ChannelHandle: a zip entry's header as JarFile builds one (name, extra field, method, time, external attributes)
    internal partial class IStreamFilter {
        internal string Name;
        internal byte[] Extra = new byte[0];
        internal int Method;
        internal DateTime Time;
        internal int Attributes;

        public IStreamFilter(string name) { Name = name; }

        // 088's ChannelHandle.SetExtraField
        public void AU(byte[] extra) { Extra = extra; }

        // 088's ChannelHandle.SetMethod
        public void A(int method) { Method = method; }

        // 088's ChannelHandle.SetCurrentTime
        public void JQ() { Time = DateTime.Now; }

        // 088's ChannelHandle.SetExternalAttributes
        public void AQ(int attributes) { Attributes = attributes; }
    }
}
