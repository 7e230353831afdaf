// StringUtil members whose readable twins settle them: Id(bytes), bytes as base64 text (the signer's
// thumbprint of a profile archive, 090's JarProfile writes StringUtil2.ToBase64String at the same
// place; an object's MD5 as its storage service reports it); NJ(path), the folder part of an entry name
// (090's GetDirectoryName, Path.GetDirectoryName, at the same place); EndsWith(text, suffix, ignoreCase)
// (088's EndsWith of the same three arguments); N(lock, milliseconds, true), a wait of that long on the
// object, which a pulse of it ends early (the OAuth lease polls so every 50 ms; 087's LockFile polls
// with StringUtil2.G(syncRoot, 50, true) the same way); Id, EndsWith and N call EvdeFen.Sql's StringUtil2
// ToBase64, EndsWith and c.
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Id(byte[] data) { return SqlFunctions.StringUtil2.ToBase64(data); }

        public static string NJ(string path) { return System.IO.Path.GetDirectoryName(path); }

        public static void N(object monitor, int milliseconds, bool interruptible) { SqlFunctions.StringUtil2.c(monitor, milliseconds); }

        /// <summary>The value as the log shows it: ***** when the name is one of the masked properties (088's CO).</summary>
        public static string NT(string name, string value, string[] masked) { return TE(masked, name) > -1 ? "*****" : value; }

        public static bool EndsWith(string text, string suffix, bool ignoreCase) { return SqlFunctions.StringUtil2.EndsWith(text, suffix, ignoreCase); }
    }
}
