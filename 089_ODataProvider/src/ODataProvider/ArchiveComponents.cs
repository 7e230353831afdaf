// The zip reader of the profile archive (MelmeTro.COREOPS.JarProfile.cs: ArchiveReader), whose readable
// twin is 090's JarProfile.JarExtractor and its reader: E opens the archive's
// stream, d reads its directory, N gives the entry count, i(index) an entry's name (which becomes the
// current entry, C), t takes a setting (name=value: FilenamesCaseSensitive=false matches names ignoring
// case; the reader hands data to its handler, writetoprogressevent=true, and writes no file,
// WriteToFile=false, which is all the caller asks), K extracts the entries named in a "|" list (reading the directory
// first when d has not, as GetConnectionValue without verification asks),
// telling the handler (IExtractionHandler) of the extraction's start and of each file's start, data and end, or of
// the error that stops a file. Over System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ODataProvider {
    internal interface IExtractionHandler {
        void OnWriteData(byte[] data, string fileName, long position, int length);
        void OnError(string description, int errorCode, int fileIndex, string fileName, bool[] ignore);
        void OnExtractStart(string[] files, bool[] cancel);
        void OnFileStart(int fileIndex, bool[] skip);
        void OnFileEnd(int fileIndex);
    }

    internal sealed class ProfileZipReader : IDisposable {
        private readonly IExtractionHandler handler;
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private ZipArchive archive;
        private List<ZipArchiveEntry> entries;
        private string current;

        public ProfileZipReader(IExtractionHandler handler, object owner) {
            this.handler = handler;
        }

        public void E(Stream stream) {
            archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        public void d() {
            entries = new List<ZipArchiveEntry>(archive.Entries);
        }

        public int N() { return entries.Count; }

        public string i(int index) {
            current = entries[index].FullName;
            return current;
        }

        public string C() { return current; }

        public void t(string setting) {
            int equals = setting.IndexOf('=');
            if (equals > 0) settings[setting.Substring(0, equals).Trim()] = setting.Substring(equals + 1).Trim();
        }

        public void K(string files) {
            if (entries == null) d();
            string[] names = files.Split('|');
            bool[] cancel = new bool[1];
            handler.OnExtractStart(names, cancel);
            if (cancel[0]) return;
            bool caseSensitive = !settings.TryGetValue("FilenamesCaseSensitive", out string value) || !"false".Equals(value, StringComparison.OrdinalIgnoreCase);
            for (int index = 0; index < entries.Count; index++) {
                ZipArchiveEntry entry = entries[index];
                if (Array.FindIndex(names, n => string.Equals(n, entry.FullName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)) < 0) continue;
                bool[] skip = new bool[1];
                handler.OnFileStart(index, skip);
                if (skip[0]) continue;
                try {
                    using (Stream data = entry.Open()) {
                        byte[] buffer = new byte[8192];
                        long position = 0;
                        int read;
                        while ((read = data.Read(buffer, 0, buffer.Length)) > 0) {
                            byte[] chunk = new byte[read];
                            Array.Copy(buffer, chunk, read);
                            handler.OnWriteData(chunk, entry.FullName, position, read);
                            position += read;
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidDataException) {
                    handler.OnError(ex.Message, 1, index, entry.FullName, new bool[1]);
                }
                handler.OnFileEnd(index);
            }
        }

        public void Dispose() {
            if (archive != null) archive.Dispose();
        }
    }
}
