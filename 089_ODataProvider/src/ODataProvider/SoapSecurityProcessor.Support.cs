using System;
using System.IO;
using System.Text;

namespace ODataProvider {
    internal sealed partial class SoapSecurityProcessor {
        // 088's SoapSecurityProcessor.hms (ConnectionBase.TextEncoder): the charset a multipart message's texts and part headers are read in
        private readonly TextCharset hdv = new TextCharset();

        // 088's EmptyBytes.yv: the component's error event (Buffers.HandleMessage)
        private void OnError(int code, string message) { HandleMessage(code, message); }
    }

    /// <summary>
    /// 088's IEbmsEngine: the owner of a SoapSecurityProcessor that hears its events: rD asks for the key that decrypts
    /// (the recipient's issuer, serial, key identifier, the data algorithm), rz tells the signer's (issuer, serial, key
    /// identifier, certificate), Va authenticates a UsernameToken (user, passwords, password type, results), Mr logs.
    /// </summary>
    internal interface SecurityEventHandler {
        void rD(string issuer, string serial, string keyId, string algorithm);

        void rz(string issuer, string serial, string keyId, byte[] certificate);

        void Va(string user, string[] passwords, string passwordType, bool[] results);

        void Mr(string level, string text);
    }

    /// <summary>
    /// 088's EncryptedKeyData: y the CipherValue, U the DigestMethod, m the MGF, P the OAEPparams (hex); for key agreement
    /// A the key-wrap algorithm, Q the AgreementMethod, c the originator's public key (a SubjectPublicKeyInfo in base64),
    /// i its named curve, r the KeyDerivationMethod and T its digest.
    /// </summary>
    internal sealed class EncryptedKeyData {
        public string y = "";
        public string U = "";
        public string m = "";
        public string P = "";
        public string A = "";
        public string Q = "";
        public string c = "";
        public string i = "";
        public string r = "";
        public string T = "";
    }

    /// <summary>088's XmlDocumentLoader: a key-agreement EncryptedKey parsed, b its parameters.</summary>
    internal sealed class UcV : XmlDocumentReader {
        private const string Enc = "http://www.w3.org/2001/04/xmlenc#";
        private const string Enc11 = "http://www.w3.org/2009/xmlenc11#";
        private const string Dsig11 = "http://www.w3.org/2009/xmldsig11#";

        public UcV(object owner, object context) : base(owner, context) {
        }

        // 088's XmlDocumentLoader.PublicKeyInfo: ECKeyValue's curve (urn:oid:...) and point (base64) as a DER SubjectPublicKeyInfo in base64
        private static string PublicKeyInfo(string curve, string point) {
            string oid = curve.StartsWith("urn:oid:", StringComparison.Ordinal) ? curve.Substring(8) : curve;
            var algorithm = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.IdECPublicKey, new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid));
            return Convert.ToBase64String(new Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo(algorithm, Convert.FromBase64String(point)).GetDerEncoded());
        }

        // 088's XmlDocumentLoader.a
        public EncryptedKeyData b {
            get {
                XmlNode key = mH("/");
                XmlNode agreement = XmlSignatureHelper.E(key, "AgreementMethod", Enc);
                XmlNode derivation = XmlSignatureHelper.E(agreement, "KeyDerivationMethod", Enc11);
                XmlNode originator = XmlSignatureHelper.E(agreement, "OriginatorKeyInfo", Enc);
                string curve = XmlSignatureHelper.R(originator, "NamedCurve", Dsig11, "URI");
                return new EncryptedKeyData {
                    A = XmlSignatureHelper.R(key, "EncryptionMethod", Enc, "Algorithm"),
                    Q = XmlSignatureHelper.l(agreement, "Algorithm"),
                    r = XmlSignatureHelper.l(derivation, "Algorithm"),
                    T = XmlSignatureHelper.R(derivation, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm"),
                    i = curve,
                    c = PublicKeyInfo(curve, XmlSignatureHelper.C(originator, "PublicKey", Dsig11)),
                    y = XmlSignatureHelper.C(key, "CipherValue", Enc),
                };
            }
        }
    }

    /// <summary>088's XmlEmitter as SoapSecurityProcessor makes it: d the line break, C the indentation.</summary>
    internal sealed class TextEngine : Buffers {
        private string lineBreak;
        private string indentation;

        public TextEngine(object owner, object context) : base(context) {
        }

        // 088's XmlEmitter.n and f
        public void d(string value) { lineBreak = value; }

        public void C(string value) { indentation = value; }
    }

    /// <summary>088's LogFileWriter as SoapSecurityProcessor writes to it: the log files of one message, the path and
    /// a name extension (.in, .log, ...) each.</summary>
    internal sealed partial class EdiLogWriter {
        private readonly string basePath;

        public EdiLogWriter(string basePath) { this.basePath = basePath; }

        // 088's LogFileWriter.WriteText
        public void S(string extension, string text) {
            if (!string.IsNullOrEmpty(text)) {
                H(extension, Encoding.Latin1.GetBytes(text));
            }
        }

        // 088's LogFileWriter.WriteBytes and WriteRange: the bytes appended to the file of that extension
        public void H(string extension, byte[] data) { Ma(extension, data, 0, data.Length); }

        public void Ma(string extension, byte[] data, int offset, int count) {
            if (data == null || count <= 0) {
                return;
            }
            using (var file = new FileStream(basePath + extension, FileMode.Append, FileAccess.Write)) {
                file.Write(data, offset, count);
            }
        }
    }

    /// <summary>088's LoggingStream: the input, each byte read copied to the log under the extension, the headers first.</summary>
    internal sealed class LoggingStream : ByteSink {
        private readonly ByteSink inner;
        private readonly EdiLogWriter log;
        private readonly string extension;

        public LoggingStream(ByteSink input, EdiLogWriter log, string extension, string headers) {
            inner = input;
            this.log = log;
            this.extension = extension ?? "";
            if (log != null && !string.IsNullOrEmpty(headers)) {
                string text = headers.EndsWith("\r\n\r\n", StringComparison.Ordinal) ? headers : headers.EndsWith("\r\n", StringComparison.Ordinal) ? headers + "\r\n" : headers + "\r\n\r\n";
                log.S(this.extension, text);
            }
        }

        public override int AvailableBytes() { return inner.AvailableBytes(); }

        public override int ReadByte() {
            int value = inner.ReadByte();
            if (value >= 0 && log != null) {
                log.Ma(extension, new[] { (byte)value }, 0, 1);
            }
            return value;
        }

        public override int Read(byte[] data, int offset, int count) {
            int read = inner.Read(data, offset, count);
            if (read > 0 && log != null) {
                log.Ma(extension, data, offset, read);
            }
            return read;
        }

        public override void Close() { inner.Close(); }
    }

    internal partial class Buffers {
        // 088's EmptyBytes.e: the blank line that ends a header block
        public static readonly byte[] hdo = { 13, 10, 13, 10 };

        // 088's EmptyBytes.Qj as SoapSecurityProcessor names it: FL hands each setting here, the base's ApplyProperty knows the rest
        protected internal virtual string GetSetProperty(ArgumentReader request) { return ApplyProperty(request); }
    }

    internal sealed partial class ByteBuffer {
        public ByteBuffer(byte[] bytes) { H(bytes); }

        // 088's ByteBuilder.C(): the bytes held as text in the charset
        public string X() { return A(); }

        // 088's DigestState.PQ and PW: the content replaced by those bytes
        public void W(byte[] bytes) { E(bytes); }

        public void B(ByteBuffer2 bytes) { E(bytes.C()); }

        // 088's ByteBuilder.o and Y: whether the bytes begin with prefix
        public static bool C(byte[] data, byte[] prefix) { return data.Length >= prefix.Length && data.AsSpan(0, prefix.Length).SequenceEqual(prefix); }

        public bool Z(byte[] prefix) { return C(K(), prefix); }

        // 088's ByteBuilder.S(data, offset, count)
        public void FD(byte[] data, int offset, int count) { Ma(data, offset, count); }
    }

    internal sealed partial class ByteBuffer2 {
        // 088's ByteBuffer2.ux: whether the text ends with suffix
        public bool TP(string suffix) { return N().EndsWith(suffix, StringComparison.Ordinal); }

        // 088's ByteBuffer2.S(index, c): the character at index set to c
        public void W(int index, char c) {
            string text = N();
            H(text.Substring(0, index) + c + text.Substring(index + 1));
        }

        // 088's ByteBuffer2.J: the content as hex text
        public void TC() { H(Convert.ToHexString(C())); }
    }

    internal sealed partial class Envelope {
        // 088's CertificateHandle.GetSubjectName, GetSignatureAlgorithm and GetEncodedData as SoapSecurityProcessor reads
        // them: the issuer, the serial number (hex), the encoded certificate
        public string IU() { return certificate.Issuer; }

        public string xD() { return certificate.SerialNumber; }

        public byte[] Ix() { return certificate.RawData; }
    }

    internal sealed partial class HeaderParameter {
        private readonly string name;
        private readonly string value;

        private HeaderParameter(string name, string value) {
            this.name = name;
            this.value = value;
        }

        // 088's OptionPair.ParseParameters: the name=value parameters of a header value
        public static ObjectList2 N(string text) {
            var parameters = new ObjectList2();
            foreach (System.Collections.Generic.KeyValuePair<string, string> field in N(text, ';')) {
                parameters.Add(new HeaderParameter(field.Key, field.Value));
            }
            return parameters;
        }

        // 088's OptionPair.MatchesKey and GetValue
        public bool A(string key) { return string.Equals(name, key, StringComparison.OrdinalIgnoreCase); }

        public string m() { return value; }
    }

    internal static partial class StringHelper {
        // 088's StringUtil2.S(data, label): the bytes armored as PEM text
        public static byte[] X(byte[] data, string label) { return Encoding.ASCII.GetBytes(new string(System.Security.Cryptography.PemEncoding.Write(label, data)) + "\n"); }
    }

    // 088's CertificateTrustEntry.HexToDecimal: a hex serial number in decimal
    internal static class Urh {
        public static string Q(string hex) { return System.Numerics.BigInteger.Parse("0" + hex, System.Globalization.NumberStyles.HexNumber).ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}

namespace ODataProvider {
    internal static partial class HttpHeaders {
        // 088's HeaderParser2.S (Unquote): a header value without its outer double quotes
        public static string H(string value) {
            return value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
        }
    }
}
