// StringUtil members whose readable twins settle them: Id(bytes), bytes as base64 text (the signer's
// thumbprint of a profile archive, 090's JarProfile writes StringUtil2.ToBase64String at the same
// place; an object's MD5 as its storage service reports it); NJ(path), the folder part of an entry name
// (090's GetDirectoryName, Path.GetDirectoryName, at the same place); EndsWith(text, suffix, ignoreCase)
// (088's EndsWith of the same three arguments); N(lock, milliseconds, true), a wait of that long on the
// object, which a pulse of it ends early (the OAuth lease polls so every 50 ms; 087's LockFile polls
// with StringUtil2.G(syncRoot, 50, true) the same way).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Id(byte[] data) { return System.Convert.ToBase64String(data); }

        public static string NJ(string path) { return System.IO.Path.GetDirectoryName(path); }

        public static void N(object monitor, int milliseconds, bool interruptible) {
            lock (monitor) {
                System.Threading.Monitor.Wait(monitor, milliseconds);
            }
        }

        public static bool EndsWith(string text, string suffix, bool ignoreCase) {
            return text != null && suffix != null && text.EndsWith(suffix, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
        }
    }
}
