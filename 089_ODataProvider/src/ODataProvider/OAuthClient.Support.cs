// What OAuthClient names beside what AuthenticatorBase already holds, like its readable
// twin 088's OAuthAuthorizer, whose calls stand at the same places: the request members of
// 088's ComponentBase (aq the auth scheme, eN/ey the user and password, vc the Authorization, WP the reset, rr the
// Content-Type, Ol a log line, EmptyBytes.S a number) and its events under OAuthClient's names; LocalWebServer is 088's
// HttpGetHandler (the local listener that catches the browser's redirect; here over the built TcpServerBase); X12Parser is
// 088's Scanner (the JSON reader of token replies and JWT payloads over EvdeFen.Sql's JsonTree); ResponseHandler's redirect
// queue is 088's BatchWriter; FormParam, QueryParser, DateFormatter, FileStreamWriter, ResponseDecoder and CertificateHelper
// are 088's FlaggedEntry, StringTokenizer, DateFormatter, the cache file writer, StringUtil2.xR and CertificateHelper.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class AuthenticatorBase {
        private int authScheme;
        private string user = "", password = "", contentType = "";

        // 088's EmptyBytes.S: the whole number a text begins with (a sign, then digits; 0 for none)
        public int K(string text) {
            text = (text ?? "").Trim();
            int i = 0;
            bool negative = false;
            if (i < text.Length && (text[i] == '-' || text[i] == '+')) {
                negative = text[i] == '-';
                i++;
            }
            long value = 0;
            for (; i < text.Length && char.IsDigit(text[i]) && value < int.MaxValue; i++) value = value * 10 + (text[i] - '0');
            return (int)(negative ? -Math.Min(value, int.MaxValue) : Math.Min(value, int.MaxValue));
        }

        // 088's ComponentBase.aq, eN and ey: the auth scheme (0 Basic), the user and the password of the request
        public void Gm(int scheme) { authScheme = scheme; }

        public void qz(string value) { user = value ?? ""; }

        public void ca(string value) { password = value ?? ""; }

        // 088's ComponentBase.vc: the Authorization header's value set with Fw
        public string qT() { return authorization; }

        // 088's ComponentBase.WP: the reset of the request (vr)
        public void LO() { ResetSession(); }

        // 088's ComponentBase.rr: the request's Content-Type
        public void Jb(string value) { contentType = value ?? ""; }

        // 088's ComponentBase.Ol: a log line at the info level
        public void Hw(string message) { NotifyLog(1, message, "Info"); }

        // the Authorization of the request: the one set with Fw, else Basic over the user and password (088's eX)
        private string RequestAuthorization() {
            if (authorization.Length > 0) return authorization;
            if (user.Length > 0 && authScheme == 0) return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            return "";
        }

        // 088's ComponentBase.ResetState (OAuthClient's override calls its own reset, then the base's request reset qD(4))
        public virtual void qh() { OnBeforeHandshake(); }

        // 088's ChannelBase.vs: the connection closed at once (OAuthClient's override marks itself interrupted first)
        public virtual void qs() { d(false, false); }

        // the events under OAuthClient's names (088's yF, Xj, yP, yA, ye, v, QZ, Xt, QP, NK, XA): the names WebSocketClient
        // overrides hand on to these (AuthenticatorBase.Socket.cs), so a component takes an event under the name it overrides
        public virtual void Vz(int code, string text) { }

        public virtual void OY(string message, int code, string description, string details) { }

        public virtual void UO(string location, bool[] cancel) { }

        public virtual void Ua(int code, string description) { }

        public virtual void VI(string name, string value) { }

        public virtual void c(string name, string value, string expires, string domain, string path, bool secure) { }

        public virtual void Fk(int direction) { }

        public virtual void OV(int direction, long transferred, int percentDone, byte[] data) { }

        public virtual void Fs(int direction) { }

        public virtual void rM(string version, int code, string reason) { }

        public virtual void OD(int level, string message, string source) { }
    }

    /// <summary>088's FlaggedEntry: a name, a value and a flag (K: a query parameter of the authorization URL rather than a
    /// parameter of the redirect; the two-argument form sets it, as 088's).</summary>
    internal sealed class FormParam {
        private readonly string name;
        private readonly string value;
        private readonly bool critical;

        public FormParam(string name, string value) : this(name, value, true) { }

        public FormParam(string name, string value, bool critical) {
            this.name = name;
            this.value = value;
            this.critical = critical;
        }

        public string i() { return name; }

        public string t() { return value; }

        public bool K() { return critical; }
    }

    /// <summary>088's StringTokenizer (PathStep): the tokens of a text between any of the delimiter characters, empty ones
    /// skipped; f() whether one is left, C() the next.</summary>
    internal sealed class QueryParser {
        private readonly string text;
        private readonly string delimiters;
        private int position;

        public QueryParser(string text, string delimiters, bool returnDelimiters) {
            this.text = text ?? "";
            this.delimiters = delimiters ?? "";
        }

        public bool f() {
            while (position < text.Length && delimiters.IndexOf(text[position]) >= 0) position++;
            return position < text.Length;
        }

        public string C() {
            f();
            int start = position;
            while (position < text.Length && delimiters.IndexOf(text[position]) < 0) position++;
            return text.Substring(start, position - start);
        }
    }

    /// <summary>088's DateFormatter as OAuthClient uses it: m() now, d(seconds) that many seconds later, t(other) negative,
    /// zero or positive as this time is before, equal to or after the other, f() the milliseconds since 1970.</summary>
    internal sealed partial class DateFormatter {
        private readonly DateTime value;

        public DateFormatter() : this(DateTime.Now) { }

        private DateFormatter(DateTime value) { this.value = value; }

        public static DateFormatter m() { return new DateFormatter(); }

        public DateFormatter d(int seconds) { return new DateFormatter(value.AddSeconds(seconds)); }

        public int t(DateFormatter other) { return value.CompareTo(other.value); }

        public long f() { return (long)(value.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds; }
    }

    // The token cache file's writer (OAuthClient.WriteFile) is ZipEngine.cs's FileStreamWriter, made over a path and a mode

    /// <summary>088's StringUtil2.xR at the same calls: a response body as text, one character a byte (Latin-1, as
    /// StringHelper.FromBytes).</summary>
    internal static class ResponseDecoder {
        public static string l(byte[] data) { return StringHelper.FromBytes(data ?? Buffers.Empty2); }
    }

    /// <summary>088's CertificateHelper as OAuthClient calls it: o the RSA private key of a certificate (088's k), qq a file's
    /// bytes (088's jA).</summary>
    internal static partial class CertificateHelper {
        public static object o(Envelope certificate) { return certificate.PrivateKey(); }

        public static byte[] qq(string path) { return File.ReadAllBytes(path); }
    }

    internal static partial class RandomBytes {
        // 088's CryptoFactory.U over RSAParameters: the data signed (PKCS #1 v1.5) with the hash named
        public static byte[] o(object key, byte[] data, string hashName) {
            using (RSA rsa = RSA.Create((RSAParameters)key)) {
                return rsa.SignData(data, new HashAlgorithmName(hashName.ToUpperInvariant()), RSASignaturePadding.Pkcs1);
            }
        }

        // 088's CryptoFactory.Le: the hash of the data by the algorithm's name ("SHA256"), HashUtil.ComputeHash
        public static byte[] Ig(string algorithm, byte[] data) { return HashUtil.ComputeHash(algorithm, data); }
    }

    internal sealed partial class Envelope {
        // 088's CertificateHandle.GetContainerName as the JWT's x5t reads it: the certificate's SHA-1 thumbprint in hex
        public string xg() { return certificate.Thumbprint; }

        // 088's CertificateHelper.k: the RSA private key, which the certificate must hold
        internal RSAParameters PrivateKey() {
            using (RSA rsa = certificate.GetRSAPrivateKey() ?? throw new CryptographicException("The certificate has no private key.")) {
                return rsa.ExportParameters(true);
            }
        }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.q(kind, text): the text's UTF-8 bytes in one of the encodings by number (3 URL encoding, 14
        // base64url, the others StringHelper.d's), as text
        public static string B(int kind, string text) {
            if (kind == 3) return Uri.EscapeDataString(text ?? "");
            return Encoding.ASCII.GetString(d(kind, Encoding.UTF8.GetBytes(text ?? "")));
        }

        // 088's StringUtil2.Gx: the parts of a text between the separators
        public static string[] SS(string text, string separator) { return text.Split(new string[] { separator }, StringSplitOptions.None); }

        // 088's StringUtil2.xF: whether bytes are all Base64 or base64url characters
        public static bool Wh(byte[] data) {
            foreach (byte b in data) {
                if (!(b >= 'A' && b <= 'Z' || b >= 'a' && b <= 'z' || b >= '0' && b <= '9' || b == '+' || b == '/' || b == '-' || b == '_' || b == '=')) return false;
            }
            return data.Length > 0;
        }

        // 088's StringUtil2.C: Base64 text (base64url too, missing padding added) as bytes
        public static byte[] l(string text) {
            string value = (text ?? "").Replace('-', '+').Replace('_', '/');
            while (value.Length % 4 != 0) value += "=";
            return Convert.FromBase64String(value);
        }

        // 088's StringUtil2.xj: hex text as bytes
        public static byte[] Wl(string hex) { return Convert.FromHexString(hex.Trim()); }

        // 088's StringUtil2.R: bytes as Base64 text (StringUtil.IC)
        public static string WriteBigEndian(byte[] data) { return StringUtil.IC(data); }

        // 088's StringUtil2.xG: a URL-encoded query value decoded
        public static string Ws(string text) { return Uri.UnescapeDataString((text ?? "").Replace('+', ' ')); }

        // 088's StringUtil2.E(text, separators, trim, keepEmpty): the parts between any of the separator characters
        public static string[] X(string text, string separators, bool trim, bool keepEmpty) {
            List<string> parts = new List<string>();
            if (string.IsNullOrEmpty(text)) return parts.ToArray();
            foreach (string part in text.Split(separators.ToCharArray())) {
                string value = trim ? part.Trim() : part;
                if (keepEmpty || value.Length > 0) parts.Add(value);
            }
            return parts.ToArray();
        }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's TextBuffer2.qN at the same calls: a form value appended, URL-encoded (088 appends it as it is; a value such
        // as a redirect URI or a secret with '&' would break the form then)
        public void Nf(string value) { N(Uri.EscapeDataString(value ?? "")); }

        // 088's TextBuffer2.qq: the content cut to that length
        public void Nx(int length) { data.SetLength(length); }

        // 088's ByteBuffer2.va: a text formatted in the printf manner, each %s, %d or %lld taking the next argument's text
        public static string TL(string format, params object[] args) {
            StringBuilder text = new StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++) {
                if (format[i] != '%' || i + 1 >= format.Length) {
                    text.Append(format[i]);
                    continue;
                }
                if (format[i + 1] == '%') {
                    text.Append('%');
                    i++;
                    continue;
                }
                int end = i + 1;
                while (end < format.Length && format[end] == 'l') end++;
                if (end < format.Length && (format[end] == 's' || format[end] == 'd')) {
                    text.Append(next < args.Length ? Convert.ToString(args[next++], CultureInfo.InvariantCulture) : "");
                    i = end;
                } else {
                    text.Append('%');
                }
            }
            return text.ToString();
        }
    }

    internal sealed partial class EdiValueSink {
        // 088's TextBuffer2.a() and R(index): the length and a character
        public int pM() { return text.Length; }

        public char t(int index) { return text[index]; }

        // 088's TextBuffer2.g(length): the text cut to that length
        public void K(int length) { text.Length = length; }
    }

    internal sealed partial class AudienceCollection {
        // 088's StringList.S, E(index, value), f(value) and E(count): the index of a text (-1), a text replaced, one added,
        // the count set (extra ones dropped, new ones empty)
        public int E(string value) { return items.IndexOf(value); }

        public void W(int index, string value) { items[index] = value; }

        public void A(string value) { items.Add(value); }

        public void o(int count) {
            if (count < items.Count) items.RemoveRange(count, items.Count - count);
            while (items.Count < count) items.Add("");
        }
    }

    internal sealed partial class FileInputStream {
        // 088's FileReadStream2(TempFile): the file of a path
        public FileInputStream(SchemaPath file) : this(file.K()) { }

        // 088's FileReadStream2 read into the whole buffer: the count read, 0 at the end (ByteSink.ReadAll)
        public int JI(byte[] buffer) { return ReadAll(buffer); }
    }

    internal sealed partial class SchemaPath {
        // 088's TempFile.Y: the path
        public string K() { return path; }

        // 088's TempFile.E, the file's modified time in milliseconds since 1970, is SchemaPath.X (ZipBases.cs)

        // 088's TempFile.Ph: the file made, false when it was there (the lock file of the token cache)
        public bool R() {
            try {
                using (new FileStream(path, FileMode.CreateNew, FileAccess.Write)) { }
                return true;
            } catch (IOException) {
                return false;
            }
        }

        // 088's TempFile.PM: whether the path is a file that can be read
        public bool uh() { return File.Exists(path) && !Directory.Exists(path); }
    }

    internal static partial class CollectionHelper {
        // 088's DictionaryUtil.n: the current thread
        public static System.Threading.Thread j() { return System.Threading.Thread.CurrentThread; }
    }

    internal partial class JsonNode {
        internal JsonNode nextSibling;

        // 087's JsonNode.FirstChild, NextSibling and the node's name and value (088's S, V, R and Lt)
        public JsonNode W() { return GetChildren().y() == 0 ? null : GetChild(0); }

        public JsonNode P() { return nextSibling; }

        public string E() { return GetName(); }

        public string t() { return GetValue(); }
    }

    /// <summary>088's Scanner: the JSON reader of token replies and JWT payloads over EvdeFen.Sql's JsonTree, the text parsed
    /// whole, the current node moved by XPath ("/" the top value, "name", "[n]" from 1, ".." the parent) or JSONPath.</summary>
    internal class X12Parser {
        private readonly JsonTree tree = new JsonTree { MembersByPosition = true };
        private bool buildDom;
        private int options;

        public X12Parser(object owner, object debug) {
        }

        // 088's Scanner.b, f and i: a reset, BuildDOM, a string's quotes off and its escapes undone
        public void E() { tree.Reset(); }

        public void K(bool value) { buildDom = value; }

        public void A(bool value) { options = value ? 3 : 0; }

        // 088's Scanner.aK: the text parsed
        public void IX(string text) {
            tree.Read(text);
            if (!buildDom) tree.Root = tree.Current = null;
        }

        // 088's Scanner.z(path) and aC: whether the path leads to a node; the current node moved there
        public bool IG(string path) { return !string.IsNullOrEmpty(path) && path != "." && tree.Current != null && tree.Find(tree.Current, path) != null; }

        public void IT(string path) {
            if (string.IsNullOrEmpty(path) || path == ".") return;
            if (tree.Root == null) throw new ProtocolException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
            JsonTree.Node node = tree.Find(tree.Current, path);
            if (node == null) throw new ProtocolException(10233, "Invalid XPath.");
            tree.Current = node;
        }

        // 088's Scanner.bF, bp, bE, z(), bV, bb, bY: the current node's path, text, child count, children, name, parent's
        // name and JSON text
        public string pY() { return tree.Current == null ? "" : tree.Current.Path; }

        public string pv() { return tree.Current == null ? "" : JsonTree.Value(tree.Current, options); }

        public int pm() { return tree.Current == null ? 0 : tree.Current.Children.Count; }

        public ItemList<JsonNode> pb() { return r == null ? new ItemList<JsonNode>() : r.GetChildren(); }

        public string pW() { return tree.Current == null ? "" : tree.Current.Name; }

        public string pt() { return tree.Current == null || tree.Current.Parent == null ? "" : tree.Current.Parent.Name; }

        public string ph() { return tree.Current == null ? "" : tree.Current.Text; }

        // 088's Scanner.cnw: the current node, its children linked as siblings
        internal JsonNode r { get { return tree.Current == null ? null : Mirror(tree.Current); } }

        private JsonNode Mirror(JsonTree.Node node) {
            int kind = node.Kind == 0 ? JsonNodeBase<JsonNode>.KindObject : node.Kind == 1 ? JsonNodeBase<JsonNode>.KindArray : JsonNodeBase<JsonNode>.KindEmpty;
            JsonNode copy = new JsonNode(kind, node.Name, node.Kind < 2 ? null : JsonTree.Value(node, options));
            JsonNode last = null;
            foreach (JsonTree.Node child in node.Children) {
                JsonNode item = Mirror(child);
                copy.AddChild(item);
                if (last != null) last.nextSibling = item;
                last = item;
            }
            return copy;
        }
    }

    internal sealed partial class ResponseHandler {
        private readonly OAuthClient client;
        private readonly object syncRoot;
        private int state;
        private readonly List<string> connectionIds = new List<string>();
        private readonly List<string> requests = new List<string>();

        // 088's BatchWriter(owner, lock): the redirects that arrive on the web server's thread, queued for the client's thread
        internal ResponseHandler(OAuthClient owner, object lockObject) {
            client = owner;
            syncRoot = lockObject;
        }

        // 088's BatchWriter.IsEmpty, Flush and Enqueue (the caller holds the lock)
        internal bool K() { return state == 0; }

        internal void j() {
            lock (syncRoot) {
                int pending = state;
                state = 0;
                if (pending == 1) {
                    for (int index = 0; index < requests.Count; index++) client.HandleRedirect(connectionIds[index], requests[index]);
                    requests.Clear();
                    connectionIds.Clear();
                }
                System.Threading.Monitor.PulseAll(syncRoot);
            }
        }

        internal void A(string connectionId, string request) {
            state = 1;
            connectionIds.Add(connectionId);
            requests.Add(request);
        }
    }
}
