// What the SSH session channels call of the driver's helpers under readable names, like 088's twins.
using System.Text;
using System.Text.RegularExpressions;

namespace ODataProvider {
    internal partial class AmqpBuffer {
        // 088's PacketBuffer3.ReadInt32: a 32-bit big-endian integer
        public int ReadInt() {
            byte[] b = Se(4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        // 088's PacketBuffer3.ReadBlock: a string's bytes (their 32-bit length first)
        public byte[] ReadBytes() { return Se(ReadInt()); }

        // 088's PacketBuffer3.ReadString, its value unused: a string passed over
        public void SkipString() { ReadBytes(); }

        // 088's PacketBuffer3.ReadBool
        public bool ReadBoolean() { return Se(1)[0] != 0; }

        // 088's PacketBuffer3.ReadEncodedString: a string in the given encoding
        public string ReadString(string encoding) { return Encoding.GetEncoding(encoding).GetString(ReadBytes()); }
    }

    internal static partial class EmptyBytes {
        // 088's ByteConstants.f: no bytes
        public static readonly byte[] Value = new byte[0];

        // 088's ByteConstants.X: the line terminator of a command
        public static readonly string LineEnd = "\n";
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.TQ (StringUtil.IsNullOrEmpty)
        public static bool IsNullOrEmpty(string text) { return StringUtil.IsNullOrEmpty(text); }

        // 088's StringUtil2.xh: bytes as text, one char a byte
        public static string FromBytes(byte[] data) { return Encoding.Latin1.GetString(data); }

        // 088's StringUtil2.xu: text as bytes, one byte a char
        public static byte[] ToBytes(string text) { return Encoding.Latin1.GetBytes(text); }
    }

    internal static partial class CollectionHelper {
        // 088's DictionaryUtil.Y(lock): wakes the channel's waiters (none before it is started)
        public static void Clear(object syncRoot) {
            if (syncRoot != null) {
                W(syncRoot);
            }
        }
    }

    internal sealed partial class ByteBuffer {
        // 088's ByteBuilder.x
        public void Clear() { i(); }

        // 088's ByteBuilder.C(bytes)
        public void Append(byte[] data) { H(data); }

        // 088's ByteBuilder.g()
        public byte[] ToArray() { return K(); }

        // 088's ByteBuilder.n: whether data ends with suffix
        public static bool EndsWith(byte[] data, byte[] suffix) { return A(data, suffix); }

        // 088's ByteBuilder.g(data) after a match: what came before the last chunk is dropped, so the next match covers that
        // chunk and the next one and the buffer does not grow with the session's output
        public void Discard(byte[] last) {
            if (E() > last.Length) {
                K(0, E() - last.Length);
            }
        }
    }

    // 088's EscapeSequenceFilter (Filter): a filter the shell's output goes through before it is matched and reported; the
    // owner hands one in (SetOutputFilter), no kind of it is in 089's build
    internal interface DataFilter {
        byte[] Apply(byte[] data);
    }

    // 088's PatternMatcher: a regular expression with the options 1 single line (before 2), 2 multi-line, 4 no case
    internal sealed class PatternMatcher {
        private readonly Regex regex;

        public PatternMatcher(string pattern, int options) {
            RegexOptions flags = RegexOptions.CultureInvariant;
            if ((options & 1) != 0) {
                flags |= RegexOptions.Singleline;
            } else if ((options & 2) != 0) {
                flags |= RegexOptions.Multiline;
            }
            if ((options & 4) != 0) {
                flags |= RegexOptions.IgnoreCase;
            }
            regex = new Regex(pattern, flags);
        }

        // 088's PatternMatcher.HasMatch
        public bool IsMatch(string text) { return regex.IsMatch(text); }
    }
}
