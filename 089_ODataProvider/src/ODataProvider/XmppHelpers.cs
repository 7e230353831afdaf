// The helpers XmppAgent calls, each after the member of 088's
// twins that XmppClient calls at the same place (StringUtil2, CryptoFactory, ByteBuffer2, TextBuffer2).
using System;
using System.Text;

namespace ODataProvider {
    internal static partial class StringHelper {
        // 088's StringUtil2.GT: the items joined by the separator
        public static string Si(string[] items, string separator) { return string.Join(separator, items); }

        // 088's StringUtil2.xM: an int as four bytes, most significant first
        public static byte[] Wy(int value) { return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        // 088's StringUtil2.xK: a whole number read from text
        public static long WX(string text) { return long.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture); }

        // 088's StringUtil2.V: text decoded by kind (1 base64, 3 URL %XX), its bytes as Latin-1 text
        public static string g(int kind, string text) {
            switch (kind) {
                case 1: return Encoding.Latin1.GetString(l(text));
                case 3: return Encoding.Latin1.GetString(System.Web.HttpUtility.UrlDecodeToBytes(text ?? ""));
                default: throw new ArgumentOutOfRangeException("kind", kind, "Unknown byte decoding.");
            }
        }

        private static string Encode(int kind, byte[] data) {
            switch (kind) {
                case 1: return Convert.ToBase64String(data);
                case 3: return Encoding.ASCII.GetString(System.Web.HttpUtility.UrlEncodeToBytes(data));
                default: throw new ArgumentOutOfRangeException("kind", kind, "Unknown byte encoding.");
            }
        }

        // 088's StringUtil2.a: a text's Latin-1 bytes encoded by kind
        public static string Q(int kind, string text) { return Encode(kind, Encoding.Latin1.GetBytes(text ?? "")); }

        // 088's StringUtil2.T: count bytes from offset in base64 (lineBreaks: MIME lines of 76), as ASCII bytes
        public static byte[] d(byte[] data, int offset, int count, bool lineBreaks) {
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, offset, count, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
        }
    }

    internal static partial class RandomBytes {
        // 088's CryptoFactory.LL: a keyed hash by name (CRAM-MD5's "hmacmd5")
        public static System.Security.Cryptography.KeyedHashAlgorithm Np(string name) {
            switch (name.ToLowerInvariant()) {
                case "hmacmd5": return new System.Security.Cryptography.HMACMD5();
                case "hmacsha1": return new System.Security.Cryptography.HMACSHA1();
                case "hmacsha256": return new System.Security.Cryptography.HMACSHA256();
                default: throw new ProtocolException(new ArgumentException("Unknown keyed hash: " + name));
            }
        }

        // 088's CryptoFactory.i: the key of a keyed hash
        public static void II(System.Security.Cryptography.KeyedHashAlgorithm hash, byte[] key) { hash.Key = key; }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.uV: drops the quote character that starts and ends the content
        public void Nr(char quote) {
            byte[] content = C();
            if (content.Length >= 2 && content[0] == (byte)quote && content[content.Length - 1] == (byte)quote) {
                d();
                data.Write(content, 1, content.Length - 2);
            }
        }
    }

    internal static class ObjectListArrays {
        // 088's ObjectList3.ToArray(type): the items as an array of the type
        public static Array ToArray(this ObjectList2 list, Type type) {
            Array array = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) {
                array.SetValue(list[i], i);
            }
            return array;
        }
    }
}

namespace ODataProvider {
    internal sealed partial class Envelope {
        // 088's CertificateHandle(string): a public certificate from its encoded text (PEM, or DER as Latin-1 text), the blob store (9)
        public Envelope(string encoded) : this(9, encoded, "", "*") {
        }
    }
}
