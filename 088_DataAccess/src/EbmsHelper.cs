using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	/// <summary>
	/// The WS-Security and XML steps of SoapSecurityProcessor and EbmsEdiComponent (no part holds a twin; 089's
	/// SoapSecurityProcessor calls the same steps as XmlSignatureHelper.*, which no part holds): elements of the parser's DOM by local name and
	/// namespace (w one, S all, n its text, q/h an attribute, x an attribute in a namespace), an element of a SOAP text
	/// canonicalized (D, x; XML-DSig C14N or exclusive C14N), digests, the XML-DSig signature (Y signs, x verifies), the
	/// XML-Enc key transport (RSA PKCS#1 v1.5 or OAEP) and data decryption (AES/3DES-CBC, AES-GCM), a MIME header block.
	/// </summary>
	internal static partial class EbmsHelper
	{
		// 089's XmlSignatureHelper.l: an attribute by (local) name, "" when the node or attribute is missing
		public static string q(EdiDocumentNode node, string name)
		{
			if (node != null && node.L != null)
			{
				foreach (HtmlAttribute attribute in node.L)
				{
					if (attribute.R(name))
					{
						return attribute.f();
					}
				}
			}
			return "";
		}

		// ProcessSecurityHeader's wsu:Id: an attribute by local name in that namespace
		public static string x(EdiDocumentNode node, string name, string ns)
		{
			if (node != null && node.L != null)
			{
				foreach (HtmlAttribute attribute in node.L)
				{
					if (attribute.R(name) && attribute.a() == ns)
					{
						return attribute.f();
					}
				}
			}
			return "";
		}

		// 089's XmlSignatureHelper.E: the first element of that local name and namespace, the node or below it
		public static EdiDocumentNode w(EdiDocumentNode node, string name, string ns)
		{
			ObjectList3 found = S(node, name, ns);
			return found.Count > 0 ? (EdiDocumentNode)found[0] : null;
		}

		// 089's XmlSignatureHelper.K: all such elements in document order
		public static ObjectList3 S(EdiDocumentNode node, string name, string ns)
		{
			var found = new ObjectList3();
			Collect(node, name, ns, found);
			return found;
		}

		private static void Collect(EdiDocumentNode node, string name, string ns, ObjectList3 found)
		{
			if (node == null)
			{
				return;
			}
			if (node.GetLocalName() == name && (string.IsNullOrEmpty(ns) || node.x() == ns))
			{
				found.Add(node);
			}
			for (int i = 0; i < node.ChildCount(); i++)
			{
				Collect(node.GetChild(i), name, ns, found);
			}
		}

		// 089's XmlSignatureHelper.C: the text of such an element ("" when there is none)
		public static string n(EdiDocumentNode node, string name, string ns)
		{
			EdiDocumentNode found = w(node, name, ns);
			return found == null ? "" : found.z();
		}

		// 089's XmlSignatureHelper.R: an attribute of such an element
		public static string h(EdiDocumentNode node, string name, string ns, string attribute)
		{
			return q(w(node, name, ns), attribute);
		}

		// EbmsEdiComponent's Canonicalize: the element chosen by selector, canonicalized with its in-scope namespaces
		public static string D(string xml, string selector, string algorithm, string prefixes)
		{
			return x(xml, selector, algorithm, prefixes, true);
		}

		/// <summary>
		/// The canonical form (algorithm: C14N or exclusive C14N, with or without comments; prefixes the exclusive form's
		/// InclusiveNamespaces PrefixList) of the element of the XML text that selector names: "@Id=v" the element whose
		/// attribute of that local name is v, else a path of XmlTextParser's steps (name, name[n], name[@attr="v"]). With
		/// inherit the namespace declarations of its ancestors are carried onto it, as the element had them in the message.
		/// "" when no element matches.
		/// </summary>
		public static string x(string xml, string selector, string algorithm, string prefixes, bool inherit)
		{
			var document = new XmlDocument { PreserveWhitespace = true };
			document.LoadXml(xml);
			XmlElement element = Select(document.DocumentElement, selector);
			if (element == null)
			{
				return "";
			}
			var copy = new XmlDocument { PreserveWhitespace = true };
			var root = (XmlElement)copy.ImportNode(element, true);
			copy.AppendChild(root);
			for (XmlNode parent = element.ParentNode; inherit && parent is XmlElement ancestor; parent = parent.ParentNode)
			{
				foreach (XmlAttribute declaration in ancestor.Attributes)
				{
					if (declaration.NamespaceURI == "http://www.w3.org/2000/xmlns/" && root.GetAttributeNode(declaration.Name) == null)
					{
						XmlAttribute carried = copy.CreateAttribute(declaration.Prefix, declaration.LocalName, declaration.NamespaceURI);
						carried.Value = declaration.Value;
						root.Attributes.Append(carried);
					}
				}
			}
			bool comments = algorithm.EndsWith("WithComments", StringComparison.Ordinal);
			Transform transform = algorithm.StartsWith("http://www.w3.org/2001/10/xml-exc-c14n#", StringComparison.Ordinal)
				? new XmlDsigExcC14NTransform(comments, string.IsNullOrEmpty(prefixes) ? null : prefixes)
				: new XmlDsigC14NTransform(comments);
			transform.LoadInput(copy);
			using (var output = (Stream)transform.GetOutput(typeof(Stream)))
			{
				return new StreamReader(output, Encoding.UTF8).ReadToEnd();
			}
		}

		private static XmlElement Select(XmlElement root, string selector)
		{
			if (selector.StartsWith("@", StringComparison.Ordinal))
			{
				int equals = selector.IndexOf('=');
				string name = selector.Substring(1, equals - 1);
				string value = selector.Substring(equals + 1);
				return root.SelectNodes("descendant-or-self::*").Cast<XmlElement>()
					.FirstOrDefault(e => e.Attributes.Cast<XmlAttribute>().Any(a => a.LocalName == name && a.Value == value));
			}
			XmlElement node = null;
			foreach (string step in selector.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = step;
				string predicate = null;
				int bracket = step.IndexOf('[');
				if (bracket >= 0)
				{
					name = step.Substring(0, bracket);
					predicate = step.Substring(bracket + 1, step.Length - bracket - 2);
				}
				IEnumerable<XmlElement> candidates = node == null ? new[] { root } : node.ChildNodes.OfType<XmlElement>();
				List<XmlElement> matching = candidates.Where(e => name == "*" || e.LocalName == name || e.Name == name).ToList();
				if (predicate != null && int.TryParse(predicate, out int position))
				{
					matching = position >= 1 && position <= matching.Count ? new List<XmlElement> { matching[position - 1] } : new List<XmlElement>();
				}
				else if (predicate != null && predicate.StartsWith("@", StringComparison.Ordinal))
				{
					int equals = predicate.IndexOf('=');
					string attribute = predicate.Substring(1, equals - 1);
					string value = predicate.Substring(equals + 1).Trim('"', '\'');
					matching = matching.Where(e => e.Attributes.Cast<XmlAttribute>().Any(a => a.LocalName == attribute && a.Value == value)).ToList();
				}
				if (matching.Count == 0)
				{
					return null;
				}
				node = matching[0];
			}
			return node;
		}

		// ComputeReferenceDigest and ComputePasswordDigest: the data's digest (SHA1, sha256, ...) in base64
		public static string x(byte[] data, string hashName)
		{
			return StringUtil2.h(Digest(data, hashName));
		}

		internal static byte[] Digest(byte[] data, string hashName)
		{
			IDigest digest;
			try
			{
				digest = DigestUtilities.GetDigest(hashName);
			}
			catch (SecurityUtilityException e)
			{
				throw new CryptographicException("Unsupported digest: " + hashName, e);
			}
			return DigestUtilities.DoFinal(digest, data);
		}

		// XML-DSig's SignatureMethod as BouncyCastle's signer name (rsa-sha256 -> SHA-256withRSA; ECDSA's value is r || s)
		private static string SignerName(string method)
		{
			string name = method.Substring(method.IndexOf('#') + 1).ToLowerInvariant();
			int dash = name.IndexOf('-');
			string key = name.Substring(0, dash);
			string hash = name.Substring(dash + 1).ToUpperInvariant().Replace("SHA", "SHA-");
			return hash + (key == "ecdsa" ? "withPLAIN-ECDSA" : key == "dsa" ? "withDSA" : "withRSA");
		}

		// TransformSignature: the canonical SignedInfo signed with the certificate's private key, in base64
		public static string Y(string signedInfo, CertificateHandle cert, string method)
		{
			ISigner signer = SignerUtilities.GetSigner(SignerName(method));
			signer.Init(true, PrivateKey(cert));
			byte[] data = Encoding.UTF8.GetBytes(signedInfo);
			signer.BlockUpdate(data, 0, data.Length);
			return StringUtil2.h(signer.GenerateSignature());
		}

		// VerifySignature: the SignatureValue checked over the canonical SignedInfo with the signer certificate's key
		public static void x(string signedInfo, CertificateHandle cert, string method, string value)
		{
			if (cert == null)
			{
				throw new EdiException(1227, "No signer certificate to verify the signature.");
			}
			ISigner signer = SignerUtilities.GetSigner(SignerName(method));
			signer.Init(false, new X509CertificateParser().ReadCertificate(cert.GetRawCertificate()).GetPublicKey());
			byte[] data = Encoding.UTF8.GetBytes(signedInfo);
			signer.BlockUpdate(data, 0, data.Length);
			if (!signer.VerifySignature(StringUtil2.C(value)))
			{
				throw new EdiException(1227, "Signature verification failed.");
			}
		}

		private static AsymmetricKeyParameter PrivateKey(CertificateHandle cert)
		{
			AsymmetricKeyParameter key = CmsMessage.PemPrivateKey(cert);
			if (key == null)
			{
				throw new EdiException(1238, "The certificate has no private key.");
			}
			return key;
		}

		/// <summary>
		/// DecryptKey (089's XmlSignatureHelper.H): the EncryptedKey's CipherValue decrypted with the certificate's private RSA key into key. Without an MGF
		/// it is RSAES-PKCS1-v1_5 (xmlenc#rsa-1_5); with one it is RSAES-OAEP over digest (SHA-1 when none is named), the
		/// MGF1 hash of mgf and the OAEPparams (as SoapSecurityProcessor leaves them, hex).
		/// </summary>
		public static void x(string cipherValue, string digest, CertificateHandle cert, string mgf, string oaepParams, DigestState key)
		{
			IAsymmetricBlockCipher cipher;
			if (string.IsNullOrEmpty(mgf))
			{
				cipher = new Pkcs1Encoding(new RsaEngine());
			}
			else
			{
				string mgfHash = mgf.Substring(mgf.IndexOf("#mgf1", StringComparison.Ordinal) + 5);
				cipher = new OaepEncoding(new RsaEngine(), DigestUtilities.GetDigest(string.IsNullOrEmpty(digest) ? "SHA1" : HashOf(digest)),
					DigestUtilities.GetDigest(mgfHash), string.IsNullOrEmpty(oaepParams) ? null : Convert.FromHexString(oaepParams));
			}
			cipher.Init(false, PrivateKey(cert));
			byte[] data = StringUtil2.C(cipherValue);
			key.PQ(cipher.ProcessBlock(data, 0, data.Length));
		}

		// A DigestMethod URI's hash (xmldsig#sha1, xmlenc#sha256, ...)
		private static string HashOf(string uri)
		{
			return uri.Substring(uri.IndexOf('#') + 1);
		}

		// DecryptElement: a CipherValue decrypted with the data key (xmlenc block ciphers: IV first, ISO 10126 padding;
		// AES-GCM: 12-byte IV first, 16-byte tag last)
		public static byte[] p(string cipherValue, string algorithm, DigestState key)
		{
			return Decrypt(StringUtil2.C(cipherValue), algorithm, key.i());
		}

		internal static byte[] Decrypt(byte[] data, string algorithm, byte[] key)
		{
			bool gcm = algorithm.EndsWith("-gcm", StringComparison.Ordinal);
			string name = algorithm.Contains("tripledes") ? "DESede" : algorithm.EndsWith("#des-cbc", StringComparison.Ordinal) ? "DES" : "AES";
			int ivLength = gcm ? 12 : name == "AES" ? 16 : 8;
			IBufferedCipher cipher = CipherUtilities.GetCipher(name + (gcm ? "/GCM/NoPadding" : "/CBC/NoPadding"));
			cipher.Init(false, new ParametersWithIV(ParameterUtilities.CreateKeyParameter(name, key), data, 0, ivLength));
			byte[] plain = cipher.DoFinal(data, ivLength, data.Length - ivLength);
			return gcm ? plain : plain.AsSpan(0, plain.Length - plain[plain.Length - 1]).ToArray();
		}

		// GetKeyLength: the data algorithm's key length in bytes
		public static int p(string algorithm)
		{
			if (algorithm.Contains("tripledes"))
			{
				return 24;
			}
			if (algorithm.EndsWith("#des-cbc", StringComparison.Ordinal))
			{
				return 8;
			}
			return algorithm.Contains("256") ? 32 : algorithm.Contains("192") ? 24 : 16;
		}

		/// <summary>
		/// ReadPartHeaders (089's XmlSignatureHelper.X): a part's header block (the lines up to the blank line, folded lines joined) decoded with the
		/// codec into the part's headers; false when it holds no header.
		/// </summary>
		public static bool g(MimePart part, byte[] block, TextCodec codec)
		{
			string text = codec.i(block);
			bool any = false;
			string pending = null;
			foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
			{
				if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t') && pending != null)
				{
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
