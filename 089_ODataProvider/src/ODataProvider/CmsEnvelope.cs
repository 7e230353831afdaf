// CmsEnvelope, the driver's S/MIME (CMS) component, as VirtualFileRecord signs an OFTP 2 record with it, like its readable
// twin 088's CmsMessage, which 088's EnvelopeRecord calls at the same places (SetIncludeCertificate, Config, SetCertificate,
// SetInputData, SetDetachedSignature, Sign, GetOutputData), over .NET's SignedCms (System.Security.Cryptography.Pkcs).
using System.Security.Cryptography.Pkcs;

namespace ODataProvider {
    internal sealed partial class CmsEnvelope {
        private bool includeCertificate = true;
        private bool includeHeaders = true;
        private bool includeInternalHeaders = true;
        private bool detached = true;
        private Envelope certificate;
        private byte[] input = Buffers.Empty2;
        private byte[] output = Buffers.Empty2;

        // 088's CmsMessage(listener, owner): its listener hears its log (SmimeLogger), none here
        public CmsEnvelope(object listener, object owner) {
        }

        // 088's CmsMessage.SetIncludeCertificate: the signer's certificate in the signed data
        public void Sh(bool value) { includeCertificate = value; }

        // 088's CmsMessage.Config: "IncludeHeaders=false" and "IncludeInternalHeaders=false", the bare signed data without MIME headers
        public string FL(string setting) {
            ArgumentReader option = new ArgumentReader(setting);
            if (option.pa("ParseInternalHeaders")) {
                return ParseInternalHeaders(option);
            }
            if (!option.pa("IncludeHeaders") && !option.pa("IncludeInternalHeaders")) {
                throw new ProtocolException(202, "Unknown config property name \"" + setting + "\".");
            }
            bool internalHeaders = option.pa("IncludeInternalHeaders");
            if (option.pM()) {
                return (internalHeaders ? includeInternalHeaders : includeHeaders).ToString();
            }
            if (internalHeaders) {
                includeInternalHeaders = option.pe();
            } else {
                includeHeaders = option.pe();
            }
            return "";
        }

        // 088's CmsMessage.SetCertificate: the signing certificate, with its private key
        public void g(Envelope value) { certificate = value; }

        // 088's CmsMessage.SetInputData
        public void St(byte[] data) { input = data ?? Buffers.Empty2; }

        // 088's CmsMessage.SetDetachedSignature: false keeps the data inside the signed data
        public void t(bool value) { detached = value; }

        // 088's CmsMessage.Sign: the data (or the input stream or file) signed as CMS SignedData (DER), with the hash Sp names
        public void H() {
            if (certificate == null) {
                throw new ProtocolException(301, "No signing certificate specified.");
            }
            if (includeHeaders || includeInternalHeaders) {
                throw new ProtocolException(202, "Only the signed data without MIME headers is written (IncludeHeaders=false, IncludeInternalHeaders=false).");
            }
            SignedCms cms = new SignedCms(new ContentInfo(LoadInput()), detached);
            CmsSigner signer = new CmsSigner(certificate.GetCertificate());
            signer.DigestAlgorithm = DigestOid();
            signer.IncludeOption = includeCertificate ? System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly : System.Security.Cryptography.X509Certificates.X509IncludeOption.None;
            cms.ComputeSignature(signer);
            output = cms.Encode();
            StoreOutput(output);
        }

        // 088's CmsMessage.GetOutputData
        public byte[] SL() { return output; }
    }

    internal sealed partial class Envelope {
        // 088's CertificateHandle as the CMS signer takes it: the certificate itself
        internal System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate() { return certificate; }
    }
}
