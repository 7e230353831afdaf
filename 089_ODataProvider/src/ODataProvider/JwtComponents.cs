// The encryptor and verifier bases of JwtTokenProcessor (LoggerForwarder : LogSinkBase, WriterForwarder : TraceSinkBase),
// like their readable twins 088's JweEncryptor and JwsVerifier (the bases of 088's PrimaryLogForwarder/SecondaryLogForwarder,
// which 088's JwtProcessor calls at the same places): the settings the component hands on (FL), the header pieces and the
// payload. JwtTokenProcessor asks neither to encrypt or verify, so that work is not here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace ODataProvider {
    internal partial class Buffers {
        // 088's JweEncryptor/JwsVerifier.ReportStatus: a component's status event (JwtTokenProcessor and the two bases override it)
        public virtual void VL(int code, string message) {
        }
    }

    // 088's SessionLog: the events of the JWT component's owner (JwtTokenProcessor and its forwarders tell it when the owner is one)
    internal interface LogTarget {
        void Fk(int code, string message);
        void FD(string name, string value);
        void Fp(string name, string value);
        void GU(string name, string value, int level);
        void GG(string name, string value, int level);
    }

    // 088's JoseHeaderBase with SigningHeader/EncryptionHeader: the protected header's fields as the two bases set them;
    // ToString writes the text fields as a JSON object (the JOSE names of the algorithm codes are given by no caller or twin)
    internal sealed class JoseHeader {
        public int Algorithm;
        public int Encryption;
        public int CertificateFormat;
        public string KeyId = "";
        public string Compression = "";
        public string PartyUInfo = "";
        public string PartyVInfo = "";
        public string IssuerCerts = "";
        public readonly List<string> Parts = new List<string>();

        public void Reset() {
            Algorithm = Encryption = CertificateFormat = 0;
            KeyId = Compression = PartyUInfo = PartyVInfo = IssuerCerts = "";
            Parts.Clear();
        }

        public override string ToString() {
            StringBuilder text = new StringBuilder("{");
            Add(text, "kid", KeyId);
            Add(text, "zip", Compression);
            Add(text, "apu", PartyUInfo);
            Add(text, "apv", PartyVInfo);
            return text.Append('}').ToString();
        }

        private static void Add(StringBuilder text, string name, string value) {
            if (value.Length == 0) {
                return;
            }
            if (text.Length > 1) {
                text.Append(',');
            }
            text.Append(JsonSerializer.Serialize(name)).Append(':').Append(JsonSerializer.Serialize(value));
        }
    }

    // 088's JweEncryptor (the base of PrimaryLogForwarder)
    internal class LogSinkBase : Buffers {
        private readonly JoseHeader header = new JoseHeader();
        private readonly MemoryStream payload = new MemoryStream();
        private string aad = "";
        private bool closeInputAfterProcess = true;
        private bool closeOutputAfterProcess = true;
        private int keyEncoding;
        private int serializationMethod;
        private int saltLength = 16;
        private int iterationCount = 1000;
        private bool strictValidation;

        // 088's JweEncryptor(listener, owner): the owner is the listener the subclass keeps, config the settings object
        public LogSinkBase(object owner, object config) : base(config) {
        }

        // 088's JweEncryptor.SetAlgorithmCode
        public void A(int code) { header.Algorithm = code; }

        // 088's JweEncryptor.SetPolicy
        public void o(int value) { header.Encryption = value; }

        // 088's JweEncryptor.SetAad
        public void H(string text) { aad = text ?? ""; }

        // 088's JweEncryptor.AppendPayload
        public void Q(byte[] data) {
            if (data != null) {
                payload.Write(data, 0, data.Length);
            }
        }

        // 088's JweEncryptor.SetKeyIdentifier
        public void j(string keyId) { header.KeyId = keyId ?? ""; }

        // 088's JweEncryptor.Restart: the per-message state cleared, the options kept
        public void H() {
            header.Reset();
            payload.SetLength(0);
            aad = "";
        }

        // 088's JweEncryptor.GetSetOption
        protected internal override string FL(ArgumentReader r) {
            if (r.pa("SerializationMethod")) {
                if (r.pM()) return serializationMethod.ToString();
                serializationMethod = r.ph();
            } else if (r.pa("PBES2Count")) {
                if (r.pM()) return iterationCount.ToString();
                iterationCount = r.ph();
            } else if (r.pa("PBES2SaltLength")) {
                if (r.pM()) return saltLength.ToString();
                saltLength = r.ph();
            } else if (r.pa("CloseInputStreamAfterProcess")) {
                if (r.pM()) return closeInputAfterProcess.ToString();
                closeInputAfterProcess = r.pe();
            } else if (r.pa("CloseOutputStreamAfterProcess")) {
                if (r.pM()) return closeOutputAfterProcess.ToString();
                closeOutputAfterProcess = r.pe();
            } else if (r.pa("CompressionAlgorithm")) {
                // 088's CompressionName/CompressionCode: 0 no compression (""), 1 "DEF", nothing else
                if (r.pM()) return header.Compression.Length == 0 ? "0" : "1";
                int code = r.ph();
                if (code != 0 && code != 1) throw new ProtocolException(102, "Unsupported compression algorithm.");
                header.Compression = code == 1 ? "DEF" : "";
            } else if (r.pa("PartyUInfo")) {
                if (r.pM()) return header.PartyUInfo;
                header.PartyUInfo = r.pc() ?? "";
            } else if (r.pa("PartyVInfo")) {
                if (r.pM()) return header.PartyVInfo;
                header.PartyVInfo = r.pc() ?? "";
            } else if (r.pa("StrictValidation")) {
                if (r.pM()) return strictValidation.ToString();
                strictValidation = r.pe();
            } else if (r.pa("KeyEncoding")) {
                if (r.pM()) return keyEncoding.ToString();
                keyEncoding = r.ph();
            } else {
                if (r.pa("RawHeader") && r.pM()) return header.ToString();
                return base.FL(r);
            }
            return "";
        }

        // 088's JweEncryptor.OnRecipientAdded
        public virtual void Fs(string name, string value) {
        }

        // 088's JweEncryptor.OnEncryptedPart
        public virtual void Gr(string name, string value, int count) {
        }
    }

    // 088's JwsVerifier (the base of SecondaryLogForwarder)
    internal class TraceSinkBase : Buffers {
        private readonly JoseHeader header = new JoseHeader();
        private readonly MemoryStream payload = new MemoryStream();
        private bool closeInputAfterProcess = true;
        private bool closeOutputAfterProcess = true;
        private int keyEncoding;
        private int serializationType;
        private bool strictValidation;
        private bool validateCertChain = true;
        private int sslFlags = 16;
        private string allowedAlgorithms = "";

        // 088's JwsVerifier(listener, owner)
        public TraceSinkBase(object owner, object config) : base(config) {
        }

        // 088's JwsVerifier.SetAlgorithm
        public void f(int value) { header.Algorithm = value; }

        // 088's JwsVerifier.AppendPayload
        public void E(byte[] data) {
            if (data != null) {
                payload.Write(data, 0, data.Length);
            }
        }

        // 088's JwsVerifier.SetKeyId
        public void N(string keyId) { header.KeyId = keyId ?? ""; }

        // 088's JwsVerifier.ResetState
        public void E() {
            header.Reset();
            payload.SetLength(0);
        }

        // 088's JwsVerifier.GetSetOption
        protected internal override string FL(ArgumentReader r) {
            if (r.pa("SerializationType")) {
                if (r.pM()) return serializationType.ToString();
                serializationType = r.ph();
            } else if (r.pa("StrictValidation")) {
                if (r.pM()) return strictValidation.ToString();
                strictValidation = r.pe();
            } else if (r.pa("AllowedSigningAlgorithms")) {
                if (r.pM()) return allowedAlgorithms;
                allowedAlgorithms = r.pq() ?? "";
            } else if (r.pa("ValidateCertChain")) {
                if (r.pM()) return validateCertChain.ToString();
                validateCertChain = r.pe();
            } else if (r.pa("RawHeader") && r.pM()) {
                return header.ToString();
            } else if (r.pa("CloseInputStreamAfterProcess")) {
                if (r.pM()) return closeInputAfterProcess.ToString();
                closeInputAfterProcess = r.pe();
            } else if (r.pa("CloseOutputStreamAfterProcess")) {
                if (r.pM()) return closeOutputAfterProcess.ToString();
                closeOutputAfterProcess = r.pe();
            } else if (r.pa("KeyEncoding")) {
                if (r.pM()) return keyEncoding.ToString();
                keyEncoding = r.ph();
            } else if (r.pa("SSLSecurityFlags")) {
                if (r.pM()) return sslFlags.ToString();
                sslFlags = r.ph();
            } else if (!r.pM() && r.pa("AddRootCertificate")) {
                header.Parts.Add(r.pq() ?? "");
            } else if (r.pa("IssuerCerts")) {
                if (r.pM()) return header.IssuerCerts;
                header.IssuerCerts = r.pq() ?? "";
            } else if (r.pa("IncludeCertificateFormat")) {
                if (r.pM()) return header.CertificateFormat.ToString();
                header.CertificateFormat = r.ph();
            } else {
                return base.FL(r);
            }
            return "";
        }

        // 088's JwsVerifier.OnCertificateEvent
        public virtual void Fx(string name, string value) {
        }

        // 088's JwsVerifier.OnVerificationEvent
        public virtual void GV(string name, string value, int count) {
        }
    }
}
