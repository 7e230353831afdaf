// StringUtil's file and location helpers, under the short names ODataConnection2, EntityProvider and
// the profile and cache code call them by, each as its callers use it: the protocol of a location
// (CL: "file", "http", ... or null for a plain path), the path of a file: URL (d), the folder of a path
// (Ty), whether a path exists (TN) or is a folder (TE), whether it is absolute (NT), the files of a
// folder that match a pattern (E), creating a folder (y), deleting a file (TH); a flag read from text
// with a default (Tq); the items of an array added to a list (rN); a name's start (MatchesPrefix); the
// keys of a map (GetKeyEnumerator).
using System;
using System.IO;

namespace ODataProvider {
    public static partial class StringUtil {
        public static string CL(string location) {
            if (location == null) return null;
            int i = location.IndexOf(':');
            // A drive letter (C:\...) is a plain path, not a protocol.
            return i > 1 ? location.Substring(0, i).ToLowerInvariant() : null;
        }

        public static string d(string fileUrl) { return new Uri(fileUrl).LocalPath; }

        public static string Ty(string path) { return path == null ? null : Path.GetDirectoryName(path); }

        public static bool TN(string path) { return PathExists(path); }

        public static bool TE(string path) { return path != null && Directory.Exists(path); }

        public static bool NT(string path) { return path != null && Path.IsPathRooted(path); }

        public static string[] E(string folder, string pattern) { return Directory.GetFiles(folder, pattern); }

        public static void y(string folder) { Directory.CreateDirectory(folder); }

        public static void TH(string path) { File.Delete(path); }

        public static bool Tq(string text, bool defaultValue) { return Tx(text, defaultValue); }

        public static void rN<T>(ItemList2<T> list, T[] items) {
            if (items != null) list.AddRange(items);
        }

        public static bool MatchesPrefix(string name, string prefix) { return TN(name, prefix, false); }

        public static KeyEnumerator GetKeyEnumerator<K, V>(KeyValueMap<K, V> map) { return new KeyEnumerator(map.Keys); }
    }
}
