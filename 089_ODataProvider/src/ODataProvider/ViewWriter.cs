// The driver's files of plain text (user-defined views, runtime settings, CSV output, a downloaded
// profile); their readable twin is 087's SecureFile and ProtectionContext:
// ViewFormat is the protection of a connection's files (the file store's "fileutil": the key that
// OAuthEncryptKey gives and whether EncryptTempFiles is on; D, protection off), ViewWriter opens and
// reads them at a protection level: E opens for reading (a file that starts with the protected
// header cannot be read in plain mode), bY opens for writing (appending or replacing), K writes a text
// in UTF-8 without a byte order mark, C reads a whole text. Level 2 is plain text, which every caller
// asks for (a context with protection off lowers any level to 2); the encrypted levels 0 and 1, whose
// ciphers no part holds, are refused as 087 refuses a level it does not know.
using System;
using System.IO;
using System.Text;

namespace ODataProvider {
    internal sealed class ViewFormat : ILifecycle {
        public static readonly ViewFormat D = new ViewFormat(null, false);

        private static readonly byte[] Header = { 0x00, 0x52, 0x53, 0x42, 0x45, 0x4e, 0x43, 0x00 };

        public readonly bool ProtectionEnabled;
        public readonly string Key;

        public ViewFormat(string key, bool protectionEnabled) {
            Key = protectionEnabled ? key : null;
            ProtectionEnabled = protectionEnabled;
        }

        public void Initialize() { }

        internal int Level(int level) {
            if (!ProtectionEnabled) level = 2;
            if (level != 2) throw new ConnectorException("", "Invalid file protection level");
            return level;
        }

        internal static bool IsProtected(string path) {
            byte[] data = new byte[Header.Length];
            using (FileStream stream = File.OpenRead(path)) {
                int count = 0;
                while (count < data.Length) {
                    int read = stream.Read(data, count, data.Length - count);
                    if (read <= 0) return false;
                    count += read;
                }
            }
            for (int i = 0; i < data.Length; i++) {
                if (data[i] != Header[i]) return false;
            }
            return true;
        }
    }

    internal static class ViewWriter {
        public static Stream E(ViewFormat format, string path, int level) {
            if (ViewFormat.IsProtected(path) && (!format.ProtectionEnabled || level == 2)) {
                throw new ConnectorException("", "Cannot read protected file in public mode");
            }
            format.Level(level);
            try {
                return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex) {
                throw new ConnectorException("", "Unable to open file for read: " + ex.Message, ex);
            }
        }

        public static Stream bY(ViewFormat format, string path, int level, bool append) {
            format.Level(level);
            return File.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.None);
        }

        public static void K(ViewFormat format, string text, string path, int level, bool append) {
            if (append) text += Environment.NewLine;
            using (StreamWriter writer = new StreamWriter(bY(format, path, level, append), new UTF8Encoding(false))) {
                writer.Write(text);
            }
        }

        public static string C(ViewFormat format, string path, int level) {
            using (StreamReader reader = new StreamReader(E(format, path, level))) {
                return reader.ReadToEnd();
            }
        }
    }
}
