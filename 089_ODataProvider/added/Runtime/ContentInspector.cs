using System;
using System.IO;

namespace ODataProvider {
    /// <summary>
    /// What FILESIZE and FILEMODIFIEDTIME read of the file that a URI names:
    /// whether it exists and is a file, its length and its last change in milliseconds since
    /// 1970-01-01 UTC. Only file URIs are read; another scheme is refused when the inspector is made.
    /// </summary>
    internal partial class ContentInspector {
        private readonly FileInfo file;

        public ContentInspector(string uri) {
            Uri u = new Uri(uri);
            if (!u.IsFile) {
                throw new NotSupportedException("Only file URIs can be inspected: " + uri);
            }
            file = new FileInfo(u.LocalPath);
        }

        public bool Exists() { return file.Exists || Directory.Exists(file.FullName); }

        /// <summary>Whether the file exists, under the name ResponseValidation and the runtime-settings check call it.</summary>
        public bool f() { return Exists(); }

        public bool IsFile() { return file.Exists; }

        public long GetLength() { return file.Length; }

        public long GetLastModified() { return new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeMilliseconds(); }
    }
}
