using System;
using System.Security.Cryptography.X509Certificates;

namespace ODataProvider {
    /// <summary>
    /// The driver's X.509 certificate (the token of a WS-Security header, an SSH x509v3 host key: `new Envelope(bytes)` in
    /// SoapSecurityProcessor and SshClient). Written for CertificateValidator, the one caller in the build: the certificate
    /// from its encoded bytes and Ik, its validity now, as 088's twin CertificateHandle.CheckValidity gives it (-1 not yet
    /// valid, 1 expired, 0 valid). Its store constructors and readers wait for their callers (OAuthClient, CertificateConfig).
    /// </summary>
    internal sealed partial class Envelope {
        private readonly X509Certificate2 certificate;

        public Envelope(byte[] encoded) {
            certificate = X509CertificateLoader.LoadCertificate(encoded);
        }

        public int Ik() {
            DateTime now = DateTime.Now;
            if (now < certificate.NotBefore) {
                return -1;
            }
            return now > certificate.NotAfter ? 1 : 0;
        }
    }
}
