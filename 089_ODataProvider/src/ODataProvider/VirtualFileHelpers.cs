// What VirtualFileHeader (an OFTP virtual file's start record: names, stamps, sizes, security and its hash) calls, like
// its readable twin 088's VirtualFileHeader, which calls the same pieces as DateFormatter, HashComputer, StringUtil2 and
// OftpMessages.ParseCertificateCommand. One difference: 088 writes the hash's text (GetContentText) as hex (ToHex), but
// 089's j is base64 at its other call sites (the Sec-WebSocket-Key of 16 random bytes, its accepted SHA-1 and the XMPP
// SASL response, all base64 by their protocols; 089's hex is WF), so the text is base64 here.
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace ODataProvider {
    internal static partial class StringHelper {
        /// <summary>Bytes as base64 text.</summary>
        public static string j(byte[] data) { return StringUtil.IC(data); }

        /// <summary>The UTF-8 text of a range of bytes (a WebSocket close reason, a virtual file's description).</summary>
        public static string ML(byte[] data, int offset, int count) { return Mh(data, offset, count); }

        /// <summary>A new GUID's text (088: NewGuid; AmqpConnection's message ids).</summary>
        public static string WriteBigEndian() { return StringUtil.m(); }
    }

    internal static partial class Uid {
        /// <summary>The code of an OFTP certificate exchange file name (0 request, 1 replace, 2 deliver), -1 for another
        /// name; exact, as 088's OftpMessages.ParseCertificateCommand.</summary>
        public static int m(string name) {
            if (name.Equals("ODETTE_CERTIFICATE_REQUEST")) return 0;
            if (name.Equals("ODETTE_CERTIFICATE_REPLACE")) return 1;
            if (name.Equals("ODETTE_CERTIFICATE_DELIVER")) return 2;
            return -1;
        }
    }

    /// <summary>A point in time (local) with its text forms, like 088's DateFormatter: S("") is the OFTP stamp
    /// yyyyMMddHHmmssffff, another pattern a .NET format; R reads a text (the stamp's form, else any .NET reads).</summary>
    internal sealed class ModifiedTimeFormatter {
        private const string DefaultPattern = "yyyyMMddHHmmssffff";
        private readonly DateTime value;

        public ModifiedTimeFormatter() : this(DateTime.Now) {
        }

        public ModifiedTimeFormatter(DateTime value) { this.value = value; }

        public string S(string pattern) {
            return value.ToString(pattern.Length == 0 ? DefaultPattern : pattern, CultureInfo.InvariantCulture);
        }

        /// <summary>The time that a text gives; utc tells that the text is in UTC (the result is local time).</summary>
        public static DateTime R(string text, bool utc) {
            DateTimeStyles styles = utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal;
            DateTime result;
            if (!DateTime.TryParseExact(text, DefaultPattern, CultureInfo.InvariantCulture, styles, out result)) {
                result = DateTime.Parse(text, CultureInfo.InvariantCulture, styles);
            }
            return utc ? result.ToLocalTime() : result;
        }
    }

    /// <summary>An incremental hash by name (sha1, sha256, sha512), like 088's HashComputer: P starts again, l adds
    /// bytes, i gives the hash. An unknown name fails when made (VirtualFileHeader reports it as a crypto error).</summary>
    internal sealed class HashEngine {
        private readonly IncrementalHash hash;

        public HashEngine(string name) {
            hash = IncrementalHash.CreateHash(new HashAlgorithmName(name.ToUpperInvariant()));
        }

        public void P() { hash.GetHashAndReset(); }

        public void l(byte[] data) { hash.AppendData(data); }

        public byte[] i() { return hash.GetHashAndReset(); }
    }
}
