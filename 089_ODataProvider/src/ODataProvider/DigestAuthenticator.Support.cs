// What DigestAuthenticator (SASL DIGEST-MD5, RFC 2831) calls besides TemplateWriter, like 090's DigestMd5Support.cs
// and their twin 088's DigestAuthenticator: the byte builder's charset texts, the charset helpers and the challenge's fields.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed partial class ByteBuffer {
        private string charset = "utf-8";

        // 088's ByteBuilder.SetCharset: the charset texts are appended in
        public void t(string value) { charset = value; }

        // 088's ByteBuilder.Append(string): the text in the builder's charset
        public ByteBuffer X(string text) { return H(StringUtil.rP(text, charset)); }

        // 088's ByteBuilder.AppendEncoded (090's MemoryBuffer.E): the number given, as text
        public ByteBuffer g(long value) { return X(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        // 088's ByteBuilder.SetBytes: the bytes held replaced
        public ByteBuffer E(byte[] bytes) { i(); return H(bytes); }

        // 088's ByteBuilder.Reset(string): the text held replaced
        public ByteBuffer C(string text) { i(); return X(text); }

        // 088's ByteBuilder.ToString: the bytes held as text in the charset
        public string A() { return StringUtil.rm(K(), charset); }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.EncodeString: a text's bytes in a charset
        public static byte[] Sj(string text, string charset) { return StringUtil.rP(text, charset); }

        // 088's StringUtil2.DecodeString: bytes read in a charset
        public static string Sd(byte[] data, string charset) { return StringUtil.rm(data, charset); }

        // 088's StringUtil2.IntToBytes: a number's low bytes, big-endian, in a width
        public static byte[] Se(int value, int width) {
            byte[] bytes = new byte[width];
            for (int k = width - 1; k >= 0; k--, value >>= 8) {
                bytes[k] = (byte)value;
            }
            return bytes;
        }
    }

    // 088's OptionPair: the name=value fields of a challenge
    internal sealed partial class HeaderParameter {
        // 088's OptionPair.ParseParameterList: fields split at the separator outside quotes, names and values trimmed, the
        // quotes around a value dropped (HttpHeaders.H)
        public static ObjectList2 N(string text, char separator) {
            ObjectList2 fields = new ObjectList2();
            int start = 0;
            bool quoted = false;
            for (int k = 0; k <= text.Length; k++) {
                if (k < text.Length && text[k] == '"') {
                    quoted = !quoted;
                }
                else if (k == text.Length || (text[k] == separator && !quoted)) {
                    string field = text.Substring(start, k - start);
                    int equals = field.IndexOf('=');
                    if (equals > 0) {
                        string value = HttpHeaders.H(field.Substring(equals + 1).Trim());
                        fields.Add(new KeyValuePair<string, string>(field.Substring(0, equals).Trim(), value));
                    }
                    start = k + 1;
                }
            }
            return fields;
        }

        // 088's OptionPair.FindValue: the first field's value of a name (any case), "" when there is none
        public static string d(ObjectList2 fields, string name) {
            foreach (KeyValuePair<string, string> field in fields) {
                if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase)) {
                    return field.Value;
                }
            }
            return "";
        }
    }
}
