// The components that MelmeTro.COREOPS.JarProfile.cs (a signed profile archive) calls, under the short names it gives
// them, like their readable twins at the same places of the other drivers' JarProfile: LocalFileService the local file service that
// opens the archive (088's FileSystemOpener.OpenStream, 090's DefaultScriptLoader.Open: Mn(path, mode, truncate), only
// reading is asked); CheckDigest the digest of an archive entry (090's CheckDigest: H(0) SHA-1 and H(2) SHA-256 its SetAlgorithm,
// R(data, offset, count) Input, C(bool) SetEncodeOutput, f() Compute, H() GetResult); CertificateManager the certificate component
// (090's CertificateManager.Config and GetResult, 087's JUA): R("SignerCertsThumbprint=" + base64 block) gives the
// thumbprints of the certificates of a PKCS #7 block, one a line; R("VerifyMessageSignature=" + base64 content + "," +
// base64 block) checks the block's signature of the content (a failure throws, "Unable to verify signature: ", as JUA) and
// K() gives its signers' thumbprints. It uses the package System.Security.Cryptography.Pkcs.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace ODataProvider {
    internal sealed class LocalFileService : FileService {
        public LocalFileService(object context) { }

        public Stream Mn(string path, string mode, bool truncate) {
            bool append = mode.IndexOf('+') >= 0;
            if (!append && mode.IndexOf('w') < 0) return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new FileStream(path, append ? FileMode.Append : (truncate ? FileMode.Create : FileMode.OpenOrCreate), FileAccess.Write, FileShare.Read);
        }
    }

    internal sealed class CheckDigest {
        private HashAlgorithmName algorithm = HashAlgorithmName.SHA1;
        private readonly MemoryStream input = new MemoryStream();
        private bool encode;
        private byte[] output;

        public void H(int code) {
            if (code == 0) algorithm = HashAlgorithmName.SHA1;
            else if (code == 2) algorithm = HashAlgorithmName.SHA256;
            else throw new CryptographicException("The hash algorithm code " + code + " is not supported.");
        }

        public void R(byte[] data, int offset, int count) { input.Write(data, offset, count); }

        public void C(bool value) { encode = value; }

        public void f() {
            output = algorithm == HashAlgorithmName.SHA256 ? SHA256.HashData(input.ToArray()) : SHA1.HashData(input.ToArray());
            if (encode) output = System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(output));
        }

        public byte[] H() { return output; }
    }

    internal sealed class CertificateManager {
        private string result = "";

        public string R(string setting) {
            int eq = setting.IndexOf('=');
            string name = eq < 0 ? setting : setting.Substring(0, eq);
            string value = eq < 0 ? "" : setting.Substring(eq + 1);
            if (name.Equals("SignerCertsThumbprint", StringComparison.OrdinalIgnoreCase)) {
                SignedCms block = new SignedCms();
                block.Decode(Convert.FromBase64String(value));
                return Thumbprints(block.Certificates);
            }
            if (name.Equals("VerifyMessageSignature", StringComparison.OrdinalIgnoreCase)) {
                string[] parts = value.Split(',');
                if (parts.Length != 2) throw new ConnectorException("", "Invalid input parameters.");
                try {
                    SignedCms signed = new SignedCms(new ContentInfo(Convert.FromBase64String(parts[0])), true);
                    signed.Decode(Convert.FromBase64String(parts[1]));
                    signed.CheckSignature(true);
                    X509Certificate2Collection signers = new X509Certificate2Collection();
                    foreach (SignerInfo signer in signed.SignerInfos) {
                        if (signer.Certificate != null) signers.Add(signer.Certificate);
                    }
                    result = Thumbprints(signers);
                } catch (CryptographicException e) {
                    throw new ConnectorException("", "Unable to verify signature: " + e.Message, e);
                }
                return "";
            }
            return "";
        }

        public string K() { return result; }

        private static string Thumbprints(X509Certificate2Collection certificates) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (X509Certificate2 certificate in certificates) {
                if (text.Length > 0) text.Append("\r\n");
                text.Append(certificate.Thumbprint);
            }
            return text.ToString();
        }
    }
}
