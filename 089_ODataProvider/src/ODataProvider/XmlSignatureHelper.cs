using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using XE = System.Xml.XmlElement;
using XA = System.Xml.XmlAttribute;
using XD = System.Xml.XmlDocument;
using XTransform = System.Security.Cryptography.Xml.Transform;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ODataProvider {
    /// <summary>
    /// The WS-Security and XML steps of SoapSecurityProcessor, 088's EbmsHelper (088_DataAccess/src/EbmsHelper.cs) under 089's short names:
    /// elements of the reader's DOM by local name and namespace, an element of a SOAP text canonicalized, digests, the
    /// XML-DSig signature, the XML-Enc key transport and data decryption, a MIME header block.
    /// </summary>
    internal static class XmlSignatureHelper {
        // 088's EbmsHelper.q: an attribute by (local) name, "" when the node or attribute is missing
        public static string l(XmlNode node, string name) {
            return node == null ? "" : node.Attributes().Where(a => a.GetName() == name).Select(a => a.GetValue()).FirstOrDefault() ?? "";
        }

        // 088's EbmsHelper.x(node, name, ns): an attribute by local name in that namespace
        public static string A(XmlNode node, string name, string ns) {
            return node == null ? "" : node.Attributes().Where(a => a.GetName() == name && a.GetNamespace() == ns).Select(a => a.GetValue()).FirstOrDefault() ?? "";
        }

        // 088's EbmsHelper.w: the first element of that local name and namespace, the node or below it
        public static XmlNode E(XmlNode node, string name, string ns) {
            ObjectList2 found = K(node, name, ns);
            return found.Count > 0 ? (XmlNode)found[0] : null;
        }

        // 088's EbmsHelper.S: all such elements in document order
        public static ObjectList2 K(XmlNode node, string name, string ns) {
            var found = new ObjectList2();
            Collect(node, name, ns, found);
            return found;
        }

        private static void Collect(XmlNode node, string name, string ns, ObjectList2 found) {
            if (node == null) {
                return;
            }
            if (node.LocalName() == name && (string.IsNullOrEmpty(ns) || node.g() == ns)) {
                found.Add(node);
            }
            foreach (XmlNode child in node.Children()) {
                Collect(child, name, ns, found);
            }
        }

        // 088's EbmsHelper.n: the text of such an element ("" when there is none)
        public static string C(XmlNode node, string name, string ns) {
            XmlNode found = E(node, name, ns);
            return found == null ? "" : found.Sr();
        }

        // 088's EbmsHelper.h: an attribute of such an element
        public static string R(XmlNode node, string name, string ns, string attribute) {
            return l(E(node, name, ns), attribute);
        }

        // 088's EbmsHelper.D: the element chosen by selector, canonicalized with its in-scope namespaces
        public static string H(string xml, string selector, string algorithm, string prefixes) {
            return W(xml, selector, algorithm, prefixes, true);
        }

        /// <summary>
        /// 088's EbmsHelper.x(xml, ...): the canonical form (C14N or exclusive C14N; prefixes the InclusiveNamespaces
        /// PrefixList) of the element that selector names ("@Id=v", or a path of steps name, name[n], name[@attr="v"]);
        /// with inherit the namespace declarations of its ancestors are carried onto it. "" when no element matches.
        /// </summary>
        public static string W(string xml, string selector, string algorithm, string prefixes, bool inherit) {
            var document = new XD { PreserveWhitespace = true };
            document.LoadXml(xml);
            XE element = Select(document.DocumentElement, selector);
            if (element == null) {
                return "";
            }
            var copy = new XD { PreserveWhitespace = true };
            var root = (XE)copy.ImportNode(element, true);
            copy.AppendChild(root);
            for (System.Xml.XmlNode parent = element.ParentNode; inherit && parent is XE ancestor; parent = parent.ParentNode) {
                foreach (XA declaration in ancestor.Attributes) {
                    if (declaration.NamespaceURI == "http://www.w3.org/2000/xmlns/" && root.GetAttributeNode(declaration.Name) == null) {
                        XA carried = copy.CreateAttribute(declaration.Prefix, declaration.LocalName, declaration.NamespaceURI);
                        carried.Value = declaration.Value;
                        root.Attributes.Append(carried);
                    }
                }
            }
            bool comments = algorithm.EndsWith("WithComments", StringComparison.Ordinal);
            XTransform transform = algorithm.StartsWith("http://www.w3.org/2001/10/xml-exc-c14n#", StringComparison.Ordinal)
                ? new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform(comments, string.IsNullOrEmpty(prefixes) ? null : prefixes)
                : new System.Security.Cryptography.Xml.XmlDsigC14NTransform(comments);
            transform.LoadInput(copy);
            using (var output = (Stream)transform.GetOutput(typeof(Stream))) {
                return new StreamReader(output, Encoding.UTF8).ReadToEnd();
            }
        }

        private static XE Select(XE root, string selector) {
            if (selector.StartsWith("@", StringComparison.Ordinal)) {
                int equals = selector.IndexOf('=');
                string name = selector.Substring(1, equals - 1);
                string value = selector.Substring(equals + 1);
                return root.SelectNodes("descendant-or-self::*").Cast<XE>()
                    .FirstOrDefault(e => e.Attributes.Cast<XA>().Any(a => a.LocalName == name && a.Value == value));
            }
            XE node = null;
            foreach (string step in selector.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
                string name = step;
                string predicate = null;
                int bracket = step.IndexOf('[');
                if (bracket >= 0) {
                    name = step.Substring(0, bracket);
                    predicate = step.Substring(bracket + 1, step.Length - bracket - 2);
                }
                IEnumerable<XE> candidates = node == null ? new[] { root } : node.ChildNodes.OfType<XE>();
                List<XE> matching = candidates.Where(e => name == "*" || e.LocalName == name || e.Name == name).ToList();
                if (predicate != null && int.TryParse(predicate, out int position)) {
                    matching = position >= 1 && position <= matching.Count ? new List<XE> { matching[position - 1] } : new List<XE>();
                }
                else if (predicate != null && predicate.StartsWith("@", StringComparison.Ordinal)) {
                    int equals = predicate.IndexOf('=');
                    string attribute = predicate.Substring(1, equals - 1);
                    string value = predicate.Substring(equals + 1).Trim('"', '\'');
                    matching = matching.Where(e => e.Attributes.Cast<XA>().Any(a => a.LocalName == attribute && a.Value == value)).ToList();
                }
                if (matching.Count == 0) {
                    return null;
                }
                node = matching[0];
            }
            return node;
        }

        // 088's EbmsHelper.x(data, hashName): the data's digest (SHA1, sha256, ...) in base64
        public static string H(byte[] data, string hashName) {
            return Convert.ToBase64String(Digest(data, hashName));
        }

        internal static byte[] Digest(byte[] data, string hashName) {
            IDigest digest;
            try {
                digest = DigestUtilities.GetDigest(hashName);
            }
            catch (SecurityUtilityException e) {
                throw new CryptographicException("Unsupported digest: " + hashName, e);
            }
            return DigestUtilities.DoFinal(digest, data);
        }

        // XML-DSig's SignatureMethod as BouncyCastle's signer name (rsa-sha256 -> SHA-256withRSA; ECDSA's value is r || s)
        private static string SignerName(string method) {
            string name = method.Substring(method.IndexOf('#') + 1).ToLowerInvariant();
            int dash = name.IndexOf('-');
            string key = name.Substring(0, dash);
            string hash = name.Substring(dash + 1).ToUpperInvariant().Replace("SHA", "SHA-");
            return hash + (key == "ecdsa" ? "withPLAIN-ECDSA" : key == "dsa" ? "withDSA" : "withRSA");
        }

        // 088's EbmsHelper.Y: the canonical SignedInfo signed with the certificate's private key, in base64
        public static string i(string signedInfo, Envelope cert, string method) {
            ISigner signer = SignerUtilities.GetSigner(SignerName(method));
            signer.Init(true, PrivateKey(cert));
            byte[] data = Encoding.UTF8.GetBytes(signedInfo);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        // 088's EbmsHelper.x(signedInfo, cert, method, value): the SignatureValue checked with the signer certificate's key
        public static void Q(string signedInfo, Envelope cert, string method, string value) {
            if (cert == null) {
                throw new ProtocolException(1227, "No signer certificate to verify the signature.");
            }
            ISigner signer = SignerUtilities.GetSigner(SignerName(method));
            signer.Init(false, new X509CertificateParser().ReadCertificate(cert.Ix()).GetPublicKey());
            byte[] data = Encoding.UTF8.GetBytes(signedInfo);
            signer.BlockUpdate(data, 0, data.Length);
            if (!signer.VerifySignature(Convert.FromBase64String(value))) {
                throw new ProtocolException(1227, "Signature verification failed.");
            }
        }

        // 088's EbmsHelper.PrivateKey: the certificate's private RSA or EC key
        private static AsymmetricKeyParameter PrivateKey(Envelope cert) {
            using (ECDsa ec = System.Security.Cryptography.X509Certificates.ECDsaCertificateExtensions.GetECDsaPrivateKey(cert.GetCertificate())) {
                if (ec != null) {
                    return DotNetUtilities.GetECKeyPair("ECDSA", ec.ExportParameters(true)).Private;
                }
            }
            try {
                return DotNetUtilities.GetRsaKeyPair(cert.PrivateKey()).Private;
            }
            catch (CryptographicException) {
                throw new ProtocolException(1238, "The certificate has no private key.");
            }
        }

        /// <summary>
        /// 088's EbmsHelper.x(cipherValue, ...): the EncryptedKey's CipherValue decrypted with the certificate's private RSA
        /// key into key. Without an MGF it is RSAES-PKCS1-v1_5; with one it is RSAES-OAEP over digest (SHA-1 when none is
        /// named), the MGF1 hash of mgf and the OAEPparams (as ReadEncryptedKey leaves them, hex).
        /// </summary>
        public static void H(string cipherValue, string digest, Envelope cert, string mgf, string oaepParams, ByteBuffer key) {
            IAsymmetricBlockCipher cipher;
            if (string.IsNullOrEmpty(mgf)) {
                cipher = new Pkcs1Encoding(new RsaEngine());
            }
            else {
                string mgfHash = mgf.Substring(mgf.IndexOf("#mgf1", StringComparison.Ordinal) + 5);
                cipher = new OaepEncoding(new RsaEngine(), DigestUtilities.GetDigest(string.IsNullOrEmpty(digest) ? "SHA1" : digest.Substring(digest.IndexOf('#') + 1)),
                    DigestUtilities.GetDigest(mgfHash), string.IsNullOrEmpty(oaepParams) ? null : Convert.FromHexString(oaepParams));
            }
            cipher.Init(false, PrivateKey(cert));
            byte[] data = Convert.FromBase64String(cipherValue);
            key.W(cipher.ProcessBlock(data, 0, data.Length));
        }

        // 088's EbmsHelper.p(cipherValue, algorithm, key): a CipherValue decrypted with the data key
        public static byte[] t(string cipherValue, string algorithm, ByteBuffer key) {
            return Decrypt(Convert.FromBase64String(cipherValue), algorithm, key.N());
        }

        // 088's EbmsHelper.Decrypt: xmlenc block ciphers (IV first, ISO 10126 padding); AES-GCM (12-byte IV first, tag last)
        internal static byte[] Decrypt(byte[] data, string algorithm, byte[] key) {
            bool gcm = algorithm.EndsWith("-gcm", StringComparison.Ordinal);
            string name = algorithm.Contains("tripledes") ? "DESede" : algorithm.EndsWith("#des-cbc", StringComparison.Ordinal) ? "DES" : "AES";
            int ivLength = gcm ? 12 : name == "AES" ? 16 : 8;
            IBufferedCipher cipher = CipherUtilities.GetCipher(name + (gcm ? "/GCM/NoPadding" : "/CBC/NoPadding"));
            cipher.Init(false, new ParametersWithIV(ParameterUtilities.CreateKeyParameter(name, key), data, 0, ivLength));
            byte[] plain = cipher.DoFinal(data, ivLength, data.Length - ivLength);
            return gcm ? plain : plain.AsSpan(0, plain.Length - plain[plain.Length - 1]).ToArray();
        }

        // 088's EbmsHelper.p(algorithm): the data algorithm's key length in bytes
        public static int v(string algorithm) {
            if (algorithm.Contains("tripledes")) {
                return 24;
            }
            if (algorithm.EndsWith("#des-cbc", StringComparison.Ordinal)) {
                return 8;
            }
            return algorithm.Contains("256") ? 32 : algorithm.Contains("192") ? 24 : 16;
        }

        // 088's EbmsHelper.g: a part's header block (folded lines joined) decoded with the charset into the part's headers
        public static bool X(MimePart part, byte[] block, TextCharset codec) {
            string text = codec.l(block);
            bool any = false;
            string pending = null;
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)) {
                if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t') && pending != null) {
                    pending += " " + line.Trim();
                    continue;
                }
                any |= part.AddHeaderLine(pending);
                pending = line.Length == 0 ? null : line;
            }
            any |= part.AddHeaderLine(pending);
            return any;
        }
    }
}
