// The names HttpOps, HttpGetOperation and HttpPostCommand (ConnectionPropertyMapper's SAP logon) call on built types,
// like their twins in 090 (HttpGetOperation, HttpOperationHelper, StringUtil2): f is 090's V (on Google App Engine,
// which this driver never runs on), IT its Eh (readies the platform's HTTP client: System.Net.Http needs nothing),
// NE the OAuth 1.0 escape of a form value (RFC 3986), Z a file's extension, CryptoUtil.N the MD5 digest that "rss:guid" is made of
// (090's ToBase64), SchemaBuilder.N the info schema's namespace declaration of a prefix, as CommonSchema writes ssl's.
using System.Security.Cryptography;

namespace ODataProvider {
    public static partial class StringUtil {
        public static bool f() { return false; }

        internal static void IT(IStreamContext context, object settings) { }

        public static string NE(string text) { return Nw(text); }

        /// <summary>A file's extension with its dot (HttpPostCommand compares it with ".txt", ".xml", ...).</summary>
        public static string Z(string file) { return System.IO.Path.GetExtension(file); }
    }

    internal static partial class CryptoUtil {
        public static byte[] N(byte[] data) { return MD5.HashData(data); }
    }

    internal static class SchemaBuilder {
        public static string N(string prefix) { return "<ns prefix='" + prefix + "' name='http://www.melmetro.com/ns?" + prefix + "/' />"; }

        public static string N(string prefix, string name) { return "<ns prefix='" + name + "' name='http://www.melmetro.com/ns?" + prefix + "/" + name + "/' />"; }
    }
}
