/*
 * Holds one signer's certificate, content and descriptive strings; all fields except Certificate
 * start empty.
 */
namespace DataAccess {
    internal sealed class SignerInfo {
        public CertificateHandle Certificate;
        public byte[] Content = EmptyBytes.Value;
        public string Subject = "";
        public string Issuer = "";
        public string Thumbprint = "";
        public string Label = "";
    }
}
