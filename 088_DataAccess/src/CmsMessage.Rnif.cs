using Org.BouncyCastle.Cms;

namespace DataAccess {
    // The CmsMessage members RnifMessage (PgpMimeProcessor.cs) calls besides the OFTP/S/MIME ones
    internal partial class CmsMessage {
        // RnifMessage's bt(true) beside bP("sha-256"): 089's CmsEnvelope.Sh, SetIncludeCertificate (the signer's certificate in the signed data)
        public void bt(bool value) { SetIncludeCertificate(value); }

        // RnifMessage.GetSigningKeyId (AlgorithmOidMap.ToName of it is the facade's signature algorithm): the OID of the signature's hash, as Sign picks it
        public string C() {
            string digest = CmsSignedGenerator.DigestSha256;
            SelectDigest(ref digest);
            return digest;
        }

        // RnifMessage.HasKeyMaterial: a signing certificate with its private key is set
        public bool Wa() { return signingCertificate != null && signingCertificate.HasPrivateKey(); }

        // RnifMessage.Reset's T() (before it sets the certificates to null): no data, streams, files or certificates
        public void T() {
            inputData = outputData = EmptyBytes.hmj;
            inputStream = outputStream = null;
            inputFile = outputFile = "";
            signingCertificate = secondaryCertificate = null;
            recipientCertificates.Clear();
            signerCertificates.Clear();
        }
    }
}
