using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace ODataProvider {
    internal sealed partial class CurveKey {
        // 088's SshKeyBlob.w: the curve's OID
        public string E() {
            byte[] content = PgpNames.CurveOid(CurveId);
            byte[] der = new byte[content.Length + 2];
            der[0] = 6;
            der[1] = (byte)content.Length;
            Array.Copy(content, 0, der, 2, content.Length);
            return ((DerObjectIdentifier)Asn1Object.FromByteArray(der)).Id;
        }

        // 088's SshKeyBlob.l(oid): the curve code of an OID
        internal static int CurveOf(string oid) {
            byte[] der = new DerObjectIdentifier(oid).GetEncoded();
            return PgpNames.CurveCode(der.AsSpan(2).ToArray());
        }
    }

    /// <summary>088's PublicKeyInfo2 as DecryptKeyAgreement reads the originator's key: btf its EC point as a CurveKey.</summary>
    internal sealed class PrivateKey {
        internal AsymmetricKeyParameter PublicKey;

        // 088's PublicKeyInfo2.bwv
        public CurveKey btf {
            get {
                var ec = (ECPublicKeyParameters)PublicKey;
                Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
                return new CurveKey { CurveId = CurveKey.CurveOf(ec.PublicKeyParamSet.Id), PointX = q.AffineXCoord.GetEncoded(), PointY = q.AffineYCoord.GetEncoded() };
            }
        }
    }

    internal static partial class CertificateHelper {
        // 088's CertificateHelper.be: a PEM-armored DER SubjectPublicKeyInfo read into the key
        public static void yc(PrivateKey key, string pem) {
            PemFields fields = PemEncoding.Find(pem);
            key.PublicKey = PublicKeyFactory.CreateKey(Convert.FromBase64String(pem.Substring(fields.Base64Data.Start.Value, fields.Base64Data.End.Value - fields.Base64Data.Start.Value)));
        }

        // 088's CertificateHelper.p: the certificate's EC key with its secret as a CurveKey
        public static object R(Envelope certificate) {
            using (ECDsa ec = certificate.GetCertificate().GetECDsaPrivateKey() ?? throw new CryptographicException("The certificate has no elliptic-curve private key.")) {
                ECParameters parameters = ec.ExportParameters(true);
                return new CurveKey { CurveId = CurveKey.CurveOf(parameters.Curve.Oid.Value), PointX = parameters.Q.X, PointY = parameters.Q.Y, J = parameters.D };
            }
        }

        // 088's CertificateHelper.jM: the certificates of an X509PKIPathv1 token as PEM text (store type 7)
        public static string qS(byte[] pkiPath) {
            System.Formats.Asn1.AsnReader path = new System.Formats.Asn1.AsnReader(pkiPath, System.Formats.Asn1.AsnEncodingRules.BER).ReadSequence();
            var text = new System.Text.StringBuilder();
            while (path.HasData) {
                text.Append(PemEncoding.Write("CERTIFICATE", path.ReadEncodedValue().Span)).Append("\r\n");
            }
            return text.ToString();
        }
    }

    /// <summary>088's KeyContainer: an EC key for XML-Enc 1.1's ECDH-ES (CopyFrom the curve, the point and, with withSecret, the scalar).</summary>
    internal sealed class EcKeyContainer {
        internal X9ECParameters Curve;
        internal Org.BouncyCastle.Math.EC.ECPoint Point;
        internal BigInteger Secret;

        // 088's KeyContainer.LoadFrom
        public void CopyFrom(CurveKey key, bool withSecret) {
            Curve = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(key.E()));
            Point = Curve.Curve.CreatePoint(new BigInteger(1, key.PointX), new BigInteger(1, key.PointY));
            Secret = withSecret ? new BigInteger(1, key.J) : null;
        }
    }

    /// <summary>
    /// 088's KeyedCryptoTransform as DeriveSharedKey uses it: algorithm 13 is ECDH with NIST SP 800-56A's concatenation KDF
    /// (hash(counter || Z || AlgorithmID || PartyUInfo || PartyVInfo || SuppPubInfo || SuppPrivInfo) until the key length,
    /// which SuppPubInfo gives in bits); DeriveKey agrees Z of the own key and the recipient's public key.
    /// </summary>
    internal sealed class EcKeyProvider {
        private int algorithm;
        private string hashName = "SHA256";
        private byte[] algorithmId = new byte[0];
        private byte[] partyU = new byte[0];
        private byte[] partyV = new byte[0];
        private byte[] suppPub = new byte[0];
        private byte[] suppPriv = new byte[0];
        private EcKeyContainer ownKey;
        private EcKeyContainer recipientKey;
        private byte[] output = new byte[0];

        public EcKeyProvider(object owner, object context) {
        }

        public void SetAlgorithmId(int value) { algorithm = value; }

        public void SetConcatHashAlgorithm(string value) { hashName = value; }

        public void SetConcatAlgorithmBytes(byte[] value) { algorithmId = value ?? new byte[0]; }

        public void SetConcatPartyUBytes(byte[] value) { partyU = value ?? new byte[0]; }

        public void SetConcatPartyVBytes(byte[] value) { partyV = value ?? new byte[0]; }

        public void SetConcatSuppPubBytes(byte[] value) { suppPub = value ?? new byte[0]; }

        public void SetConcatSuppPrivBytes(byte[] value) { suppPriv = value ?? new byte[0]; }

        public void SetKeyContainer(EcKeyContainer key) { ownKey = key; }

        public void SetRecipientKeyContainer(EcKeyContainer key) { recipientKey = key; }

        public byte[] GetOutput() { return output; }

        // 088's KeyedCryptoTransform.Decrypt
        public void DeriveKey() {
            if (algorithm != 13) {
                throw new ProtocolException(1249, "Unsupported key agreement operation: " + algorithm);
            }
            byte[] z = recipientKey.Point.Multiply(ownKey.Secret).Normalize().AffineXCoord.GetEncoded();
            int length = (suppPub[0] << 24 | suppPub[1] << 16 | suppPub[2] << 8 | suppPub[3]) / 8;
            IDigest digest = DigestUtilities.GetDigest(hashName);
            output = new byte[length];
            byte[] block = new byte[digest.GetDigestSize()];
            for (int counter = 1, done = 0; done < length; counter++, done += block.Length) {
                digest.BlockUpdate(new[] { (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter }, 0, 4);
                foreach (byte[] part in new[] { z, algorithmId, partyU, partyV, suppPub, suppPriv }) {
                    digest.BlockUpdate(part, 0, part.Length);
                }
                digest.DoFinal(block, 0);
                Array.Copy(block, 0, output, done, Math.Min(block.Length, length - done));
            }
        }
    }

    // 088's AesKeyWrap.n: AES key unwrap (RFC 3394) of count bytes from offset under the key-encryption key
    internal sealed class AesKeyWrap {
        public byte[] u(byte[] kek, byte[] data, int offset, int count) {
            var engine = new AesWrapEngine();
            engine.Init(false, new KeyParameter(kek));
            return engine.Unwrap(data, offset, count);
        }
    }

    /// <summary>
    /// 088's CertificateStore as ValidateSignerChain uses it: K the trusted CA certificates, t the signer's chain built
    /// against them (the system's roots when there are none); 0 when it ends in a trusted root, 0x20 (the twin's untrusted bit) when not.
    /// </summary>
    internal sealed class CertificateStore {
        private ObjectList2 trusted = new ObjectList2();

        public void K(ObjectList2 certificates) { trusted = certificates; }

        public int t(Envelope certificate) {
            using (var chain = new X509Chain()) {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                if (trusted.Count > 0) {
                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    for (int index = 0; index < trusted.Count; index++) {
                        chain.ChainPolicy.CustomTrustStore.Add(((Envelope)trusted[index]).GetCertificate());
                    }
                }
                return chain.Build(certificate.GetCertificate()) ? 0 : 0x20;
            }
        }
    }

    internal partial class XmlProcessorBase {
        // 088's DigestNameResolver.MapDigestName: a hash name as its DigestMethod URI (the twin's other entries are hidden)
        public void i(string name, ByteBuffer2 result) {
            if (string.Equals(name, "SHA256", StringComparison.OrdinalIgnoreCase)) {
                result.H("http://www.w3.org/2001/04/xmlenc#sha256");
            }
            else if (string.Equals(name, "SHA512", StringComparison.OrdinalIgnoreCase)) {
                result.H("http://www.w3.org/2001/04/xmlenc#sha512");
            }
        }

        // 088's DigestNameResolver.MapSignatureMethod: the twin's entries are all hidden, so no name is mapped
        public void f(string name, ByteBuffer2 result) {
        }

        // 088's DigestNameResolver.MapDigestMethod: a DigestMethod URI as its hash name
        public void l(string uri, ByteBuffer2 result) {
            switch (uri) {
                case "http://www.w3.org/2000/09/xmldsig#sha1": result.H("SHA1"); break;
                case "http://www.w3.org/2001/04/xmldsig-more#sha224": result.H("SHA224"); break;
                case "http://www.w3.org/2001/04/xmlenc#sha256": result.H("SHA256"); break;
                case "http://www.w3.org/2001/04/xmldsig-more#sha384": result.H("SHA384"); break;
                case "http://www.w3.org/2001/04/xmlenc#sha512": result.H("SHA512"); break;
            }
        }
    }
}
