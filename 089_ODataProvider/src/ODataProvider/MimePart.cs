using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ODataProvider {
    /// <summary>
    /// A MIME part of a SOAP with Attachments message as SoapSecurityProcessor reads it, 088's MimePart (088_DataAccess/src/MimePart.cs)
    /// under 089's short names: its headers (AddHeaderLine from XmlSignatureHelper.X; Sr the Content-Type, t the Content-ID
    /// test), its body written in blocks (S) into a MimePartData under the options' folder (S(folder)), marked read (C(true), K),
    /// and the SwA 1.1 steps over it: the attachment transform (m, v) and digest (B, u(digest, ...)), decryption (l the
    /// EncryptedData Type, u(key, algorithm, ...)).
    /// </summary>
    internal sealed class MimePart {
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private MimePartData data = new MimePartData("", "");
        private bool complete;
        private string digestName = "sha1";
        private string transform = "";
        private string dataType = "";
        private bool decrypting;

        // 088's MimePart.AddHeaderLine: "Name: value"; a first line that is no header is the Content-Type value
        public bool AddHeaderLine(string line) {
            if (string.IsNullOrEmpty(line)) {
                return false;
            }
            int colon = line.IndexOf(':');
            string name = colon > 0 ? line.Substring(0, colon) : "";
            if (name.Length == 0 || !name.All(c => char.IsLetterOrDigit(c) || c == '-')) {
                if (headers.Count > 0) {
                    return false;
                }
                headers.Add(new KeyValuePair<string, string>("Content-Type", line.Trim()));
                return true;
            }
            headers.Add(new KeyValuePair<string, string>(name, line.Substring(colon + 1).Trim()));
            return true;
        }

        private string Header(string name) {
            foreach (var header in headers) {
                if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase)) {
                    return header.Value;
                }
            }
            return "";
        }

        // 088's MimePart.f(folder): the body is kept in a temporary file of that folder (in memory when "")
        public void S(string folder) {
            data.Dispose();
            data = new MimePartData(folder, "");
        }

        // 088's MimePart.f() and i(bool): whether the body has been read
        public bool K() { return complete; }

        public void C(bool value) { complete = value; }

        // 088's MimePart.E: the end of the body, rewound for reading
        public void W() { data.Rewind(); }

        // 088's MimePart.Y: a block of the body
        public void S(byte[] buffer, int offset, int count) { data.Write(buffer, offset, count); }

        // 088's MimePart.S(id): the Content-ID test, with or without its angle brackets
        public bool t(string id) { return Strip(Header("Content-ID")) == Strip(id ?? ""); }

        private static string Strip(string id) {
            return id.StartsWith("<", StringComparison.Ordinal) && id.EndsWith(">", StringComparison.Ordinal) ? id.Substring(1, id.Length - 2) : id;
        }

        // 088's MimePart.LD: the Content-Type value with its parameters
        public void Sr(ByteBuffer2 output) { output.H(Header("Content-Type")); }

        // 088's MimePart.M(mimeType): the decrypted attachment's MimeType becomes its Content-Type
        public void f(string mimeType) {
            headers.RemoveAll(h => string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>("Content-Type", mimeType));
        }

        // 088's MimePart.GetContent: the body with its Content-Transfer-Encoding undone
        private byte[] Content() {
            byte[] raw = data.ToArray();
            return string.Equals(Header("Content-Transfer-Encoding"), "base64", StringComparison.OrdinalIgnoreCase) ? Convert.FromBase64String(Encoding.ASCII.GetString(raw)) : raw;
        }

        // 088's MimePart.La: the root part's body appended to the message
        public void Sh(ByteBuffer message) { message.H(Content()); }

        // 088's MimePart.C: the body dropped
        public void i() { data.Dispose(); }

        // 088's MimePart.Lf, LV, M(): the Reference's DigestMethod (the name after '#') and Transform
        public void B(string name) { digestName = name; }

        public void m(string uri) { transform = uri; }

        public string v() { return transform; }

        // 088's MimePart.Lg: EncryptedData's Type (SwA Attachment-Content-Only or Attachment-Complete)
        public void l(string type) { dataType = type ?? ""; }

        // 088's MimePart.LS: set before the decryption; kept, not read: no caller or twin tells what it changes
        public void Sp(bool value) { decrypting = value; }

        private bool IsXml() {
            string type = Header("Content-Type").Split(';')[0].Trim().ToLowerInvariant();
            return type == "text/xml" || type == "application/xml" || type.EndsWith("+xml", StringComparison.Ordinal);
        }

        // 088's MimePart.a: SwA 1.1's MIME header canonicalization for the Attachment-Complete transform
        public void o(ByteBuffer2 output) {
            output.d();
            if (!transform.EndsWith("Attachment-Complete-Signature-Transform", StringComparison.Ordinal)) {
                return;
            }
            foreach (string name in new[] { "Content-Description", "Content-Disposition", "Content-ID", "Content-Location", "Content-Type" }) {
                string value = Header(name);
                if (value.Length > 0) {
                    output.N(name + ": " + value + "\r\n");
                }
            }
            output.N("\r\n");
        }

        // The content as the transform digests it: XML by exclusive C14N, other text with CRLF line ends, else as is
        private byte[] CanonicalContent(byte[] content) {
            if (IsXml()) {
                return Encoding.UTF8.GetBytes(XmlSignatureHelper.W(Encoding.UTF8.GetString(content), "/*", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false));
            }
            if (Header("Content-Type").StartsWith("text/", StringComparison.OrdinalIgnoreCase)) {
                return Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(content).Replace("\r\n", "\n").Replace("\n", "\r\n"));
            }
            return content;
        }

        // 088's MimePart.Y(raw, ...): the transformed part (headers, then content) into the buffer, and a stream over it;
        // source and keepHeaders are not read: no caller or twin tells what they change
        public ByteSink S(bool raw, MimePartData source, ByteBuffer output, bool keepHeaders) {
            var head = new ByteBuffer2();
            o(head);
            output.H(head.C());
            output.H(raw ? Content() : CanonicalContent(Content()));
            return new ByteArrayStream(output.K());
        }

        /// <summary>
        /// 088's MimePart.i(digest, ...): the reference digest of the transformed part into digest; when the content was
        /// canonicalized, the digest of the content as received into plain too. raw skips the canonicalization; keepHeaders
        /// is not read: no caller or twin tells what it changes.
        /// </summary>
        public void u(ByteBuffer2 digest, bool raw, ByteBuffer2 plain, bool keepHeaders) {
            var head = new ByteBuffer2();
            o(head);
            byte[] content = Content();
            byte[] canonical = raw ? content : CanonicalContent(content);
            digest.E(XmlSignatureHelper.Digest(head.C().Concat(canonical).ToArray(), digestName));
            if (!canonical.SequenceEqual(content)) {
                plain.E(XmlSignatureHelper.Digest(head.C().Concat(content).ToArray(), digestName));
            }
        }

        // 088's MimePart.i(key, ...): the body decrypted with the data key; for Attachment-Complete the plain text begins
        // with the part's MIME headers, which replace the received ones
        public void u(ByteBuffer key, string algorithm, ByteBuffer2 boundary) {
            byte[] plain = XmlSignatureHelper.Decrypt(Content(), algorithm, key.N());
            if (dataType.EndsWith("Attachment-Complete", StringComparison.Ordinal)) {
                int end = plain.AsSpan().IndexOf(Buffers.hdo);
                if (end >= 0) {
                    headers.Clear();
                    XmlSignatureHelper.X(this, plain.AsSpan(0, end).ToArray(), new TextCharset());
                    plain = plain.AsSpan(end + Buffers.hdo.Length).ToArray();
                }
            }
            headers.RemoveAll(h => string.Equals(h.Key, "Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase));
            data.Dispose();
            data = new MimePartData(data.Folder, "");
            data.Write(plain, 0, plain.Length);
            data.Rewind();
        }
    }

    /// <summary>
    /// 088's MimePartData: the body of a MimePart, a temporary file in the folder (in memory when the folder is ""),
    /// written in blocks, then rewound and read.
    /// </summary>
    internal sealed class MimePartData : IDisposable {
        private Stream stream;
        private string path;
        private readonly string name;

        public string Folder { get; }

        public MimePartData(string folder, string name) {
            Folder = folder ?? "";
            this.name = name;
        }

        private Stream Open() {
            if (stream == null) {
                if (Folder.Length == 0) {
                    stream = new MemoryStream();
                }
                else {
                    path = Path.Combine(Folder, string.IsNullOrEmpty(name) ? Path.GetRandomFileName() : name);
                    stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                }
            }
            return stream;
        }

        public void Write(byte[] buffer, int offset, int count) { Open().Write(buffer, offset, count); }

        public void Rewind() { Open().Position = 0; }

        public byte[] ToArray() {
            Stream body = Open();
            long position = body.Position;
            body.Position = 0;
            var copy = new MemoryStream();
            body.CopyTo(copy);
            body.Position = position;
            return copy.ToArray();
        }

        public void Dispose() {
            stream?.Dispose();
            stream = null;
            if (path != null && File.Exists(path)) {
                File.Delete(path);
            }
        }
    }
}
