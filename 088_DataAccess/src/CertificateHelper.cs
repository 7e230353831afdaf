using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	/// <summary>
	/// The certificate helpers that the certificate, TLS, CMS, OCSP and OAuth components call, held by no part (no twin in
	/// 087, 089 or 090), over System.Security.Cryptography; it holds only the members that callers call. Where one
	/// helper has a short and a readable name, the short one leads to the readable one.
	/// </summary>
	internal static partial class CertificateHelper
	{
		/// <summary>The key export form for every manager (CertificateManager's KeyFormat setting: "a set affects every manager").</summary>
		internal static int KeyFormat;

		/// <summary>KeyFormat under the name CertificateHandle reads it by: 1 gives keys and certificates as PEM, else as the store holds them.</summary>
		internal static int bwc { get { return KeyFormat; } }

		// The store types in the order of the driver's certificate type lists (USER 0 .. XMLBLOB 17), which its own store numbers
		// follow: 2 and 3 PFX, 7 a PEM text, 9 a certificate's bytes, 10 and 13 SSH public keys (090's Ix reads names by it).
		private static readonly string[] StoreTypes = { "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB", "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB", "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE", "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB" };

		/// <summary>A store type's name for CertificateManager's log, its number for one the list does not name.</summary>
		public static string StoreTypeToString(int storeType)
		{
			return storeType >= 0 && storeType < StoreTypes.Length ? StoreTypes[storeType] : storeType.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The certificates of an X509PKIPathv1 token (a SEQUENCE of certificates) as PEM text, the form of store type 7
		/// (PEMKEY_BLOB) that SoapSecurityProcessor opens it as, as AS2Receiver opens CA certificates' text.
		/// </summary>
		public static string jM(byte[] pkiPath)
		{
			System.Formats.Asn1.AsnReader path = new System.Formats.Asn1.AsnReader(pkiPath, System.Formats.Asn1.AsnEncodingRules.BER).ReadSequence();
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			while (path.HasData)
				text.Append(PemEncoding.Write("CERTIFICATE", path.ReadEncodedValue().Span)).Append("\r\n");
			return text.ToString();
		}

		/// <summary>A file's bytes (OAuthAuthorizer's token cache file; the PFX store's file path, storeType 2).</summary>
		public static byte[] jA(string path) { return System.IO.File.ReadAllBytes(path); }

		/// <summary>A file's bytes (CertificateManager.LogStoreContent logs "the file's bytes ... in place of the path", as its byte content).</summary>
		public static byte[] ReadFile(string path) { return jA(path); }

		/// <summary>The name of an algorithm's OID, for the decryption log ("oid (name)"); "" when the OID is not known.</summary>
		public static string Aq(string oid) { return new Oid(oid).FriendlyName ?? ""; }

		/// <summary>Whether two serial numbers are the same bytes (CmsDecryptor matches a recipient's serial with a certificate's).</summary>
		public static bool jb(byte[] a, byte[] b) { return a != null && b != null && a.AsSpan().SequenceEqual(b); }

		public static bool bP(byte[] certificate, byte[] issuer) { return IsIssuedBy(certificate, issuer); }

		/// <summary>Whether the issuer certificate's public key verifies the certificate's signature (a self-signed one by itself).</summary>
		public static bool IsIssuedBy(byte[] certificate, byte[] issuer)
		{
			try
			{
				System.Formats.Asn1.AsnReader cert = new System.Formats.Asn1.AsnReader(certificate, System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
				byte[] tbs = cert.ReadEncodedValue().ToArray();
				string algorithm = cert.ReadSequence().ReadObjectIdentifier();
				return Verify(tbs, cert.ReadBitString(out _), algorithm, issuer);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Checks a signature (its DER BIT STRING) over the signed data with the signer certificate's key and throws when it
		/// does not verify: OcspRequestBuilder's response and signer checks, whose callers turn the error into theirs.
		/// </summary>
		public static void Y(byte[] signature, byte[] signed, string algorithm, CertificateHandle signer)
		{
			byte[] bits = new System.Formats.Asn1.AsnReader(signature, System.Formats.Asn1.AsnEncodingRules.BER).ReadBitString(out _);
			if (!Verify(signed, bits, algorithm, signer.GetRawCertificate()))
				throw new CryptographicException("The signature does not verify.");
		}

		private static bool Verify(byte[] signed, byte[] signature, string algorithm, byte[] signerCertificate)
		{
			HashAlgorithmName hash = algorithm switch
			{
				"1.2.840.113549.1.1.4" => HashAlgorithmName.MD5,
				"1.2.840.113549.1.1.5" or "1.2.840.10045.4.1" or "1.2.840.10040.4.3" => HashAlgorithmName.SHA1,
				"1.2.840.113549.1.1.11" or "1.2.840.10045.4.3.2" or "2.16.840.1.101.3.4.3.2" => HashAlgorithmName.SHA256,
				"1.2.840.113549.1.1.12" or "1.2.840.10045.4.3.3" => HashAlgorithmName.SHA384,
				"1.2.840.113549.1.1.13" or "1.2.840.10045.4.3.4" => HashAlgorithmName.SHA512,
				_ => throw new CryptographicException("Unsupported signature algorithm " + algorithm + ".")
			};
			using X509Certificate2 signer = X509CertificateLoader.LoadCertificate(signerCertificate);
			using RSA rsa = signer.GetRSAPublicKey();
			if (rsa != null) return rsa.VerifyData(signed, signature, hash, RSASignaturePadding.Pkcs1);
			using ECDsa ecdsa = signer.GetECDsaPublicKey();
			if (ecdsa != null) return ecdsa.VerifyData(signed, signature, hash, DSASignatureFormat.Rfc3279DerSequence);
			using DSA dsa = signer.GetDSAPublicKey();
			return dsa != null && dsa.VerifyData(signed, signature, hash, DSASignatureFormat.Rfc3279DerSequence);
		}

		/// <summary>
		/// PBES2 (RFC 8018) of a PFX's shrouded key: the key derived by PBKDF2 from the password, then the CBC cipher
		/// (AES-256-CBC, AES-128-CBC, DES-EDE3-CBC: the names PfxCertificateStore maps the OIDs to); the store decrypts (false).
		/// </summary>
		public static byte[] G(byte[] data, string password, string cipher, byte[] salt, bool encrypt, string hmac, int iterations, byte[] iv)
		{
			HashAlgorithmName hash = hmac == "hmacsha256" ? HashAlgorithmName.SHA256 : throw new CryptographicException("Unsupported PBKDF2 hash " + hmac + ".");
			int keySize = cipher switch { "AES-256-CBC" => 32, "AES-128-CBC" => 16, "DES-EDE3-CBC" => 24, _ => throw new CryptographicException("Unsupported cipher " + cipher + ".") };
			using SymmetricAlgorithm algorithm = keySize == 24 ? TripleDES.Create() : Aes.Create();
			algorithm.Key = Rfc2898DeriveBytes.Pbkdf2(System.Text.Encoding.UTF8.GetBytes(password), salt, iterations, hash, keySize);
			return encrypt ? algorithm.EncryptCbc(data, iv) : algorithm.DecryptCbc(data, iv);
		}

		/// <summary>
		/// The key usage bits of a key usage extension value (2.5.29.15), 0 for none: the int that SetKeyUsage writes back as
		/// the two bytes of its BIT STRING (128 digitalSignature ... 1 encipherOnly, as X509KeyUsageFlags).
		/// </summary>
		public static int ParseKeyUsage(byte[] extension)
		{
			if (extension == null || extension.Length == 0) return 0;
			return (int)new X509KeyUsageExtension(new AsnEncodedData(extension), false).KeyUsages;
		}

		// The RFC 5280 names of the key usage bits, as the driver names them in its certificate usage texts
		// (digitalSignature, keyEncipherment).
		private static readonly string[] KeyUsageNames = { "digitalSignature", "nonRepudiation", "keyEncipherment", "dataEncipherment", "keyAgreement", "keyCertSign", "cRLSign", "encipherOnly" };

		/// <summary>The names of the set key usage bits, comma-separated.</summary>
		public static string KeyUsageToString(int usage)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; i < KeyUsageNames.Length; i++)
				if ((usage & (0x80 >> i)) != 0) text.Append(text.Length > 0 ? ", " : "").Append(KeyUsageNames[i]);
			if ((usage & 0x8000) != 0) text.Append(text.Length > 0 ? ", " : "").Append("decipherOnly");
			return text.ToString();
		}

		/// <summary>The key usage bits of KeyUsageToString's text (names in any case, or a number).</summary>
		public static int Az(string text)
		{
			int usage = 0;
			foreach (string part in (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int i = Array.FindIndex(KeyUsageNames, n => n.Equals(part, StringComparison.OrdinalIgnoreCase));
				if (i >= 0) usage |= 0x80 >> i;
				else if (part.Equals("decipherOnly", StringComparison.OrdinalIgnoreCase)) usage |= 0x8000;
				else usage |= int.Parse(part, System.Globalization.CultureInfo.InvariantCulture);
			}
			return usage;
		}

		public static string Ao(byte[] extension) { return ExtendedKeyUsageToString(extension); }

		/// <summary>The purposes' OIDs of an extended key usage extension value (2.5.29.37), comma-separated; "" for none.</summary>
		public static string ExtendedKeyUsageToString(byte[] extension)
		{
			if (extension == null || extension.Length == 0) return "";
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (Oid oid in new X509EnhancedKeyUsageExtension(new AsnEncodedData(extension), false).EnhancedKeyUsages)
				text.Append(text.Length > 0 ? ", " : "").Append(oid.Value);
			return text.ToString();
		}

		public static byte[] Aw(string text) { return EncodeExtendedKeyUsage(text); }

		/// <summary>The extended key usage extension value of ExtendedKeyUsageToString's text.</summary>
		public static byte[] EncodeExtendedKeyUsage(string text)
		{
			OidCollection oids = new OidCollection();
			foreach (string part in (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				oids.Add(new Oid(part));
			return new X509EnhancedKeyUsageExtension(oids, false).RawData;
		}

		/// <summary>
		/// The certificate's RSA key as RSAParameters, the private one unless publicOnly (CmsDecryptor falls back to the
		/// public one and then decrypts through the store's handle; C7x's signer reads either).
		/// </summary>
		public static object M(CertificateHandle certificate, bool publicOnly)
		{
			if (!publicOnly) return k(certificate);
			using X509Certificate2 cert = X509CertificateLoader.LoadCertificate(certificate.GetRawCertificate());
			using RSA rsa = cert.GetRSAPublicKey() ?? throw new CryptographicException("The certificate has no RSA key.");
			return rsa.ExportParameters(false);
		}

		/// <summary>The certificate's RSA private key as RSAParameters, from its store's PEM; throws when the store holds none.</summary>
		public static object k(CertificateHandle certificate)
		{
			if (!certificate.HasPrivateKey()) throw new CryptographicException("The certificate has no private key.");
			using RSA rsa = RSA.Create();
			rsa.ImportFromPem(certificate.GetPrivateKeyFromStore());
			return rsa.ExportParameters(true);
		}

		public static string Ad(byte[] extension) { return SubjectAltNamesToString(extension); }

		/// <summary>
		/// The names of a subject alternative name extension value (2.5.29.17), comma-separated, as GeneralName decodes them
		/// (e-mail, DNS name, URI, IPv4 address, user principal name).
		/// </summary>
		public static string SubjectAltNamesToString(byte[] extension)
		{
			GeneralNameList names = new GeneralNameList();
			names.Decode(extension);
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; i < names.ChildCount(); i++)
				text.Append(text.Length > 0 ? ", " : "").Append(((GeneralName)names.GetChild(i)).NameValue);
			return text.ToString();
		}

		public static GeneralNameList AM(string text) { return EncodeSubjectAltNames(text); }

		/// <summary>
		/// The names of SubjectAltNamesToString's text, each in the form GeneralName encodes that its shape shows (its forms
		/// 1, 2, 6, 7): an address with @ an e-mail, one with :// a URI, four dotted numbers an IPv4 address, else a DNS name.
		/// </summary>
		public static GeneralNameList EncodeSubjectAltNames(string text)
		{
			GeneralNameList names = new GeneralNameList();
			foreach (string part in (text ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = part.Trim();
				if (name.Length == 0) continue;
				int form = name.Contains('@') ? 1 : name.Contains("://") ? 6 : System.Net.IPAddress.TryParse(name, out System.Net.IPAddress ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && name.Split('.').Length == 4 ? 7 : 2;
				GeneralName entry = new GeneralName();
				entry.SetExpectedTag(160 | form);
				entry.NameValue = name;
				names.AddChild(entry);
			}
			return names;
		}

		/// <summary>A distinguished name's text, as X500DistinguishedName gives it ("CN=..., O=...").</summary>
		public static string n(RdnSequenceList name) { return new X500DistinguishedName(name.GetEncoded()).Name; }

		/// <summary>
		/// A distinguished name's text made comparable: no blanks around its separators, upper case (CmsDecryptor and the PFX
		/// store compare two names' forms by Equals and IndexOf; OcspRequestBuilder, through bt, a responder's and a signer's).
		/// </summary>
		public static string AB(string name)
		{
			if (name == null) return "";
			return System.Text.RegularExpressions.Regex.Replace(name.Trim(), @"\s*([,=+;])\s*", "$1").ToUpperInvariant();
		}

		/// <summary>Whether two distinguished names' texts name the same entity (AB's forms equal).</summary>
		public static bool bt(string a, string b) { return AB(a).Equals(AB(b)); }

		/// <summary>An OCSP response's extensions (id, critical, value) as the CertificateExtension list the nonce check searches.</summary>
		public static ObjectList3 Al(BasicConstraintsList extensions)
		{
			ObjectList3 result = new ObjectList3();
			for (int i = 0; i < extensions.ChildCount(); i++)
			{
				BasicConstraintsExtension extension = (BasicConstraintsExtension)extensions.GetChild(i);
				bool critical = extension.PathLength.IsEnabled() && extension.PathLength.Content.Length > 0 && extension.PathLength.Content[0] != 0;
				result.Add(new CertificateExtension(extension.IsCertificateAuthority.OidValue, extension.Criticality.Content, critical));
			}
			return result;
		}

		/// <summary>
		/// The chain of a certificate into the list: the certificate, then each issuer found among the PEM certificates
		/// (its subject the issuer's name and its key verifying the signature), up to a self-signed one or none.
		/// </summary>
		public static void J(CertificateHandle certificate, string pemCertificates, ObjectList3 chain)
		{
			X509Certificate2Collection pool = new X509Certificate2Collection();
			if (!string.IsNullOrEmpty(pemCertificates)) pool.ImportFromPem(pemCertificates);
			chain.Add(certificate);
			X509Certificate2 current = X509CertificateLoader.LoadCertificate(certificate.GetRawCertificate());
			while (chain.Count <= pool.Count && !current.SubjectName.RawData.AsSpan().SequenceEqual(current.IssuerName.RawData))
			{
				X509Certificate2 issuer = null;
				foreach (X509Certificate2 candidate in pool)
					if (candidate.SubjectName.RawData.AsSpan().SequenceEqual(current.IssuerName.RawData) && IsIssuedBy(current.RawData, candidate.RawData)) { issuer = candidate; break; }
				if (issuer == null) break;
				chain.Add(new CertificateHandle(issuer.RawData));
				current = issuer;
			}
		}
	}
}
