// The local file service's operations that FileCopyOperation and FileDeleteOperation call under their short names, like
// 088's FileSystemOpener (IStorageProvider) at the same call sites: DF the file name of a path (GetFileName), nO whether a
// file or folder exists (RecordExists), nr its kind "file", "dir" or "unknown" (ReadValue), na a folder made, its missing
// parents only with 'f' (UpdateRecord), Yz a file or empty folder deleted (RemoveRecord), Jp a file copied, overwritten with
// 'f' (InsertRecord), JD a folder's entries by mask and kind "file", "dir" or "all" (FetchRecords). FileEntry is an entry (088's
// StoredRecord: a name, n kind, S full path). The operations hold the service LocalFileService (src/ODataProvider/JarComponents.cs) as FileService,
// its base (088's FileSystemOpener is its IStorageProvider).
using System.Collections.Generic;
using System.IO;

namespace ODataProvider {
    internal partial class FileService {
        public string DF(string path) { return Path.GetFileName(path); }

        public bool nO(string path, string key) { return File.Exists(path) || Directory.Exists(path); }

        public string nr(string path, string key) {
            return Directory.Exists(path) ? "dir" : (File.Exists(path) ? "file" : "unknown");
        }

        public void na(string path, string flags) {
            string parent = Path.GetDirectoryName(Path.GetFullPath(path));
            if ((flags == null || flags.IndexOf('f') < 0) && !string.IsNullOrEmpty(parent) && !Directory.Exists(parent)) {
                throw new DirectoryNotFoundException("The folder \"" + parent + "\" does not exist.");
            }
            Directory.CreateDirectory(path);
        }

        public void Yz(string path, string key) {
            if (Directory.Exists(path)) Directory.Delete(path);
            else File.Delete(path);
        }

        public void Jp(string source, string destination, string flags) {
            if (Directory.Exists(destination)) destination = Path.Combine(destination, Path.GetFileName(source));
            File.Copy(source, destination, flags != null && flags.IndexOf('f') >= 0);
        }

        public FileEntry[] JD(string folder, string pattern, string kind) {
            List<FileEntry> entries = new List<FileEntry>();
            if (string.IsNullOrEmpty(pattern)) pattern = "*";
            if (kind != "dir") {
                foreach (FileInfo file in new DirectoryInfo(folder).GetFiles(pattern)) entries.Add(new FileEntry(file.Name, "file", file.FullName));
            }
            if (kind != "file") {
                foreach (DirectoryInfo directory in new DirectoryInfo(folder).GetDirectories(pattern)) entries.Add(new FileEntry(directory.Name, "dir", directory.FullName));
            }
            return entries.ToArray();
        }
    }

    internal sealed class FileEntry {
        internal string a;
        internal string n;
        internal string S;

        public FileEntry(string name, string kind, string path) { a = name; n = kind; S = path; }
    }
}
