// FileService.MT, the file service's stream to write a file, which FileCreateOperation calls (MT(file, flags, truncate): flags
// 'w', '+' to append, 'f' to make the missing folders, as its mirorel:info tells of force), like 088's
// FileSystemOpener.OpenStream, which 088's twin FileCreateOperation calls at the same place.
using System.IO;

namespace ODataProvider {
    internal partial class FileService {
        /// <summary>The file opened by mode: 'r' alone to read, else to write ('+' appends, else truncate replaces the
        /// file), with 'f' its missing folders made first (088's FileSystemOpener.OpenStream).</summary>
        public Stream MT(string path, string mode, bool truncate) {
            bool append = mode.IndexOf('+') >= 0;
            bool write = append || mode.IndexOf('w') >= 0;
            if (!write) {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            if (mode.IndexOf('f') >= 0) {
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(folder)) {
                    Directory.CreateDirectory(folder);
                }
            }
            FileMode fileMode = append ? FileMode.Append : (truncate ? FileMode.Create : FileMode.OpenOrCreate);
            FileAccess access = !append && mode.IndexOf('r') >= 0 ? FileAccess.ReadWrite : FileAccess.Write;
            return new FileStream(path, fileMode, access, FileShare.Read);
        }
    }
}
