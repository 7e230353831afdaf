// The helpers of CallKeyword's call setup, from their places in its readable twin, 087's CallKeyword: FeatureFlags.K,
// the run's TLS protocols (087's options.y, -1 the default) and KeyFactory.JB, those of an sslEnabledProtocols
// attribute (087's ParseSslProtocols: a number as it stands, else the names' flag pairs, -1 when none is known);
// rA, the cache key made safe for a URL (087's EncodeTextHex: its UTF-8 bytes in upper-case hex); t, the folder of the
// script file (087's ReadTextFile, the file service's GetContainingDirectory, none on a failure); nF, a diff
// file's path (087's ResolvePath): an http(s) address as it stands, else against the running script's folder, made
// full; "~/" names the host's home, which a driver has none of (087 then takes the default folder, none either: the
// rest is made full as it stands).
using System;
using System.Text;

namespace ODataProvider {
    internal sealed partial class FeatureFlags {
        public int K = -1;
    }

    internal static partial class KeyFactory {
        private static readonly string[][] SslProtocolNames = {
            new[] { "sslv2", "ssl2" }, new[] { "sslv3", "ssl3" }, new[] { "tlsv1.0", "tls1.0", "tls1", "tlsv1" },
            new[] { "tlsv1.1", "tls1.1" }, new[] { "tlsv1.2", "tls1.2" }, new[] { "tlsv1.3", "tls1.3" }
        };

        public static int JB(string text) {
            if (string.IsNullOrWhiteSpace(text)) return -1;
            int number;
            if (int.TryParse(text.Trim(), out number)) return number;
            int flags = 0;
            foreach (string name in text.Split(new[] { ',', ';', ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
                for (int i = 0; i < SslProtocolNames.Length; i++) {
                    if (Array.IndexOf(SslProtocolNames[i], name.Trim().ToLowerInvariant()) >= 0) flags |= 0xc << (2 * i);
                }
            }
            return flags != 0 ? flags : -1;
        }

        public static string rA(string text) { return Convert.ToHexString(Encoding.UTF8.GetBytes(text)); }

        public static string t(string path) {
            try {
                return System.IO.Path.GetDirectoryName(path);
            }
            catch (Exception) {
                return null;
            }
        }

        public static string nF(RequestContext context, string path) {
            if (string.IsNullOrEmpty(path)) return "";
            if (path.StartsWith("http://") || path.StartsWith("https://")) return path;
            bool home = path[0] == '~';
            string resolved = home ? path.Substring(path.StartsWith("~/") ? 2 : 1) : path;
            string folder = context == null || home ? null : context.GetFolder();
            if (!System.IO.Path.IsPathRooted(resolved) && !string.IsNullOrEmpty(folder)) {
                resolved = System.IO.Path.Combine(folder, resolved);
            }
            return System.IO.Path.GetFullPath(resolved);
        }
    }
}
