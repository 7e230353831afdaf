// The encrypting, decrypting and verifying side of CmsEnvelope as OftpSession and OftpSession2 use it for the OFTP 2
// authentication challenge, the file's CMS layers and the signed EERP/NERP, like its twin 088's CmsMessage
// (src/CmsMessage.Oftp.cs, there over BouncyCastle's CMS), here over .NET's EnvelopedCms and SignedCms: data,
// stream or file in and out.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace ODataProvider {
    internal sealed partial class CmsEnvelope {
        private readonly List<Envelope> recipientCertificates = new List<Envelope>();
        private readonly List<Envelope> signerCertificates = new List<Envelope>();
        private Envelope secondaryCertificate;
        private string encryptionAlgorithm = "3DES";
        private string signatureHashAlgorithm = "";
        private bool parseInternalHeaders = true;
        private ByteSink inputStream;
        private ByteSink outputStream;
        private string inputFile = "";
        private string outputFile = "";

        // 088's CmsMessage.GetRecipientCertificates: the certificates to encrypt for
        public List<Envelope> i() { return recipientCertificates; }

        // 088's CmsMessage.GetSignerCertificates: the certificates a signature is checked with when the signed data holds none
        public List<Envelope> B() { return signerCertificates; }

        // 088's CmsMessage.SetSignerCertificate: one signer certificate
        public void f(Envelope value) {
            signerCertificates.Clear();
            if (value != null) {
                signerCertificates.Add(value);
            }
        }

        // 088's CmsMessage.SetSecondaryCertificate: the certificate whose private key decrypts, when it is not g's own
        public void y(Envelope value) { secondaryCertificate = value; }

        // 088's CmsMessage.SetEncryptionAlgorithm: "3DES" or "AESCBC256" (OFTP 2's cipher suites), also AESCBC128, AESCBC192
        public void C(string value) { encryptionAlgorithm = value ?? ""; }

        // 088's CmsMessage.SetSignatureHashAlgorithm: "SHA1", "SHA256" or "SHA512" ("" is SHA-256)
        public void Sp(string value) { signatureHashAlgorithm = value ?? ""; }

        // 088's CmsMessage.SetInputStream/SetOutputStream/SetInputFile/SetOutputFile; else St/SL
        public void u(ByteSink value) { inputStream = value; }

        public void K(ByteSink value) { outputStream = value; }

        public void Sq(string value) { inputFile = value ?? ""; }

        public void Sn(string value) { outputFile = value ?? ""; }

        // 088's CmsMessage.Config "ParseInternalHeaders": whether a MIME header block before the CMS data is skipped
        private string ParseInternalHeaders(ArgumentReader option) {
            if (option.pM()) {
                return parseInternalHeaders.ToString();
            }
            parseInternalHeaders = option.pe();
            return "";
        }

        // 088's CmsMessage.Encrypt: the input as CMS EnvelopedData for the recipients
        public void S() {
            if (recipientCertificates.Count == 0) {
                throw new ProtocolException(301, "No recipient certificate specified.");
            }
            string oid;
            switch (encryptionAlgorithm.ToUpperInvariant()) {
                case "3DES": oid = "1.2.840.113549.3.7"; break;
                case "AESCBC128": oid = "2.16.840.1.101.3.4.1.2"; break;
                case "AESCBC192": oid = "2.16.840.1.101.3.4.1.22"; break;
                case "AESCBC256": oid = "2.16.840.1.101.3.4.1.42"; break;
                default: throw new ProtocolException(202, "Unknown encryption algorithm \"" + encryptionAlgorithm + "\".");
            }
            CmsRecipientCollection recipients = new CmsRecipientCollection();
            foreach (Envelope recipient in recipientCertificates) {
                recipients.Add(new CmsRecipient(recipient.GetCertificate()));
            }
            EnvelopedCms cms = new EnvelopedCms(new ContentInfo(LoadInput()), new AlgorithmIdentifier(new Oid(oid)));
            cms.Encrypt(recipients);
            output = cms.Encode();
            StoreOutput(output);
        }

        // 088's CmsMessage.Decrypt: the input's EnvelopedData decrypted with the private key of the secondary certificate, or
        // of g's (whose issuer and serial number pick the recipient when it is listed)
        public void f() {
            Envelope keyHolder = secondaryCertificate ?? certificate;
            if (keyHolder == null) {
                throw new ProtocolException(301, "No decryption certificate specified.");
            }
            EnvelopedCms cms = new EnvelopedCms();
            cms.Decode(SkipHeaders(LoadInput()));
            RecipientInfo recipient = null;
            if (certificate != null) {
                X509Certificate2 own = certificate.GetCertificate();
                foreach (RecipientInfo candidate in cms.RecipientInfos) {
                    if (candidate.RecipientIdentifier.Value is X509IssuerSerial id && id.IssuerName == own.Issuer
                        && string.Equals(id.SerialNumber, own.SerialNumber, System.StringComparison.OrdinalIgnoreCase)) {
                        recipient = candidate;
                        break;
                    }
                }
            }
            if (recipient == null && cms.RecipientInfos.Count > 0) {
                recipient = cms.RecipientInfos[0];
            }
            if (recipient == null) {
                throw new ProtocolException(301, "The message has no recipient.");
            }
            using (RSA key = keyHolder.GetCertificate().GetRSAPrivateKey()) {
                if (key == null) {
                    throw new ProtocolException(301, "The certificate has no private key.");
                }
                cms.Decrypt(recipient, key);
            }
            output = cms.ContentInfo.Content;
            StoreOutput(output);
        }

        // 088's CmsMessage.VerifySignature: the input's SignedData checked, each signer with a certificate of the message or of
        // the signer certificates; the signed content is the output
        public void g() {
            SignedCms cms = new SignedCms();
            cms.Decode(SkipHeaders(LoadInput()));
            if (cms.SignerInfos.Count == 0) {
                throw new ProtocolException(301, "The message has no signer.");
            }
            X509Certificate2Collection extra = new X509Certificate2Collection();
            foreach (Envelope signer in signerCertificates) {
                extra.Add(signer.GetCertificate());
            }
            try {
                cms.CheckSignature(extra, true);
            }
            catch (CryptographicException ex) {
                throw new ProtocolException(301, "The signature does not verify: " + ex.Message);
            }
            output = cms.ContentInfo.Content;
            StoreOutput(output);
        }

        // 088's CmsMessage.SelectDigest: the signature's hash by name
        private Oid DigestOid() {
            switch (signatureHashAlgorithm.ToUpperInvariant().Replace("-", "")) {
                case "SHA1": return new Oid("1.3.14.3.2.26");
                case "SHA512": return new Oid("2.16.840.1.101.3.4.2.3");
                default: return new Oid("2.16.840.1.101.3.4.2.1");
            }
        }

        // 088's CmsMessage.LoadInput: the input stream or file when set, read whole, else St's data
        private byte[] LoadInput() {
            if (inputStream != null) {
                return inputStream.ReadToEnd();
            }
            return inputFile.Length > 0 ? File.ReadAllBytes(inputFile) : input;
        }

        // 088's CmsMessage.StoreOutput: the output also to the output stream or file when set
        private void StoreOutput(byte[] data) {
            if (outputStream != null) {
                outputStream.Write(data, 0, data.Length);
            }
            else if (outputFile.Length > 0) {
                File.WriteAllBytes(outputFile, data);
            }
        }

        // 088's CmsStreamFilter.SkipHeaders: with ParseInternalHeaders, the content after a leading MIME header block (lines
        // up to an empty one) when it does not start as DER does
        private byte[] SkipHeaders(byte[] data) {
            return parseInternalHeaders ? ChunkSink.SkipHeaders(data) : data;
        }
    }
}
