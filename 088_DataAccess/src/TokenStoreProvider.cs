using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace DataAccess
{
	/// <summary>
	/// The PEM store and the base of the PFX store. CertificateHandle.CreateStore makes it for store types 6 and up
	/// (PEMKEY_FILE, PEMKEY_BLOB, PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB, ... in CertificateHelper's type list; a *FILE type names
	/// the file), CertificateManager for a CA bundle file (type 6), and PfxCertificateStore (PfxCertificateStore.cs) derives from it: its
	/// overrides and the fields it sets show the base's parts: dog the password, P the store's bytes, dof its type, doe the
	/// certificate entries (StoreCertificateEntry: alias Y, friendly name i, certificate doj), the static o (a certificate's subject) and V
	/// (its DER), x and a (its issuer and signature algorithm, which ListCertificates passes on next to o, as
	/// CertificateManager's own list line names them). Its texts: "CERTIFICATE" blocks become the entries, the first private
	/// key block is the key ("ENCRYPTED PRIVATE KEY" opened with the password), a store that holds no PEM block and is DER
	/// one certificate (CertificateHandle(byte[]) and GetStoreChain load a certificate's bytes so). tP and WH find a
	/// certificate's record (ClientInfo, as CertificateHandle reads it), Wc the store's certificates as handles.
	/// </summary>
	internal class TokenStoreProvider : IStoreProvider
	{
		protected internal string dog = "";
		protected internal byte[] P = new byte[0];
		protected internal int dof;
		protected internal ObjectList3 doe = new ObjectList3();
		private string keyLabel = "";
		private byte[] keyBytes;

		public virtual void LoadStore(int dataType, byte[] store, string pass)
		{
			dog = pass ?? "";
			P = StringUtil2.n(store);
			dof = dataType;
			byte[] content = ReadContent(dataType, store);
			string text = StringUtil2.xh(content);
			int position = 0;
			PemFields fields;
			bool found = false;
			while (PemEncoding.TryFind(text.AsSpan(position), out fields))
			{
				found = true;
				string label = text.Substring(position + fields.Label.Start.Value, fields.Label.End.Value - fields.Label.Start.Value);
				byte[] data = Convert.FromBase64String(text.Substring(position + fields.Base64Data.Start.Value, fields.Base64Data.End.Value - fields.Base64Data.Start.Value));
				if (label == "CERTIFICATE" || label == "X509 CERTIFICATE" || label == "TRUSTED CERTIFICATE")
				{
					AddCertificate(data);
				}
				else if (label.EndsWith("PRIVATE KEY", StringComparison.Ordinal) && keyBytes == null)
				{
					keyLabel = label;
					keyBytes = data;
				}
				position += fields.Location.End.Value;
			}
			if (!found && Asn1Reader.GL(content))
			{
				AddCertificate(content);
			}
		}

		/// <summary>The store's content: the file its bytes name for a *FILE type, else the bytes.</summary>
		protected internal static byte[] ReadContent(int dataType, byte[] store)
		{
			return CertificateHelper.StoreTypeToString(dataType).EndsWith("FILE", StringComparison.Ordinal) ? CertificateHelper.jA(StringUtil2.xE(store)) : store;
		}

		protected internal void AddCertificate(byte[] data)
		{
			StoreCertificate certificate = new StoreCertificate();
			certificate.Decode(data);
			StoreCertificateEntry entry = new StoreCertificateEntry();
			entry.doj = certificate;
			doe.Add(entry);
		}

		public virtual ClientInfo tP(string subjectName, byte[] certData)
		{
			StoreCertificateEntry found = null;
			for (int i = 0; i < doe.Count && found == null; i++)
			{
				StoreCertificateEntry entry = (StoreCertificateEntry)doe[i];
				if (certData != null && certData.Length > 0 ? StringUtil2.z(certData, V(entry.doj)) : subjectName == "*" || CertificateHelper.AB(o(entry.doj)).IndexOf(CertificateHelper.AB(subjectName), StringComparison.Ordinal) > -1)
				{
					found = entry;
				}
			}
			return Describe(found);
		}

		/// <summary>The certificate data given as text (CertificateHandle.ReloadCertificate), in bytes as the handle takes its texts (xW).</summary>
		public ClientInfo tP(string subjectName, string certData) { return tP(subjectName, StringUtil2.xW(certData)); }

		/// <summary>A certificate by its SHA-1 thumbprint in hex (CertificateHandle's Thumbprint setting).</summary>
		public virtual ClientInfo WH(string thumbprint)
		{
			string wanted = thumbprint.Replace(" ", "").Replace(":", "");
			for (int i = 0; i < doe.Count; i++)
			{
				StoreCertificateEntry entry = (StoreCertificateEntry)doe[i];
				if (string.Equals(entry.doj.Certificate.Thumbprint, wanted, StringComparison.OrdinalIgnoreCase))
				{
					return Describe(entry);
				}
			}
			return Describe(null);
		}

		/// <summary>The record CertificateHandle reads: an empty one (the key alone, as a PEM key blob holds) when no certificate matched.</summary>
		private ClientInfo Describe(StoreCertificateEntry entry)
		{
			ClientInfo info = new ClientInfo();
			info.SetResource(entry == null ? "" : entry.Y);
			if (entry == null)
			{
				return info;
			}
			X509Certificate2 certificate = entry.doj.Certificate;
			info.SetDigest(V(entry.doj));
			info.SetNickname(o(entry.doj));
			info.SetNonce(o(entry.doj));
			info.SetEncoding(x(entry.doj));
			info.SetToken(x(entry.doj));
			info.SetHost(certificate.NotBefore.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			info.SetRealm(certificate.NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			info.SetDomainName(KeyAlgorithmName(certificate.PublicKey.Oid.Value));
			info.SetLanguage(certificate.PublicKey.Oid.Value ?? "");
			info.SetAuthority(a(entry.doj));
			info.SetSignature(Convert.ToBase64String(certificate.PublicKey.ExportSubjectPublicKeyInfo()));
			info.SetIsEnabled(certificate.SubjectName.RawData.AsSpan().SequenceEqual(certificate.IssuerName.RawData));
			return info;
		}

		/// <summary>The key algorithm under the names CertificateHandle.GetKeyType reads (RSA_RSA, X957_DSA, IdEcPublicKey, EdDSA),
		/// by the public key's OID (not its friendly name: "RSA" would give every key type 255).</summary>
		private static string KeyAlgorithmName(string oid)
		{
			switch (oid)
			{
				case "1.2.840.113549.1.1.1": return "RSA_RSA";
				case "1.2.840.10040.4.1": return "X957_DSA";
				case "1.2.840.10045.2.1": return "IdEcPublicKey";
				case "1.3.101.112":
				case "1.3.101.113": return "EdDSA";
				default: return oid ?? "";
			}
		}

		/// <summary>The store's certificates in their order, each as a handle of its bytes (type 9), the chain CertificateHandle.GetStoreChain gives.</summary>
		public virtual CertificateHandle[] Wc(string resource)
		{
			CertificateHandle[] chain = new CertificateHandle[doe.Count];
			for (int i = 0; i < doe.Count; i++)
			{
				chain[i] = new CertificateHandle(V(((StoreCertificateEntry)doe[i]).doj));
			}
			return chain;
		}

		/// <summary>A PEM store keeps no attributes beside its blocks.</summary>
		public virtual Hashtable sN() { return new Hashtable(); }

		/// <summary>A PEM store has no native store handle.</summary>
		public virtual IntPtr st() { return IntPtr.Zero; }

		/// <summary>The store holds no key container: its key is the PEM block.</summary>
		public virtual string GetCertificateData(string name, byte[] keyID) { return ""; }

		/// <summary>The store's password (the encrypted key's).</summary>
		public virtual void SetPassword(string name) { dog = name ?? ""; }

		/// <summary>PEM blocks carry no friendly name.</summary>
		public virtual string GetFriendlyName(string name) { return ""; }

		public virtual bool ContainsKey(string name) { return keyBytes != null; }

		/// <summary>The private key as PEM: an encrypted PKCS#8 key comes out opened with the password, as PKCS#8 "PRIVATE KEY" (the form PfxCertificateStore gives).</summary>
		public virtual string GetPrivateKeyPem(string name)
		{
			if (keyBytes == null)
			{
				throw new EdiException(289, "Unable to parse private key");
			}
			if (keyLabel != "ENCRYPTED PRIVATE KEY")
			{
				return new string(PemEncoding.Write(keyLabel, keyBytes));
			}
			try
			{
				Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo key = PrivateKeyInfoFactory.CreatePrivateKeyInfo(PrivateKeyFactory.DecryptKey(dog.ToCharArray(), keyBytes));
				return new string(PemEncoding.Write("PRIVATE KEY", key.GetEncoded()));
			}
			catch (Exception)
			{
				throw new EdiException(289, "Unable to parse private key");
			}
		}

		/// <summary>The key's type by PfxCertificateStore's numbers: 1 RSA, 2 DSA, 3 EC, 4 EdDSA, -1 none.</summary>
		public virtual int GetKeyType()
		{
			if (keyBytes == null)
			{
				return -1;
			}
			switch (keyLabel)
			{
				case "RSA PRIVATE KEY": return 1;
				case "DSA PRIVATE KEY": return 2;
				case "EC PRIVATE KEY": return 3;
			}
			string oid = keyLabel == "PRIVATE KEY" ? Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo.GetInstance(keyBytes).PrivateKeyAlgorithm.Algorithm.Id : EncryptedPrivateKeyInfo.GetInstance(keyBytes).EncryptionAlgorithm.Algorithm.Id;
			switch (oid)
			{
				case "1.2.840.113549.1.1.1": return 1;
				case "1.2.840.10040.4.1": return 2;
				case "1.2.840.10045.2.1": return 3;
				case "1.3.101.112": case "1.3.101.113": return 4;
			}
			return -1;
		}

		/// <summary>The private key object of the store's key (the key model's RSA, DSA, EC or EdDSA private key, as PfxCertificateStore's override gives it), error 289 as GetPrivateKeyPem's.</summary>
		public virtual PublicKeyInfo GetPrivateKey(string name)
		{
			object key;
			try
			{
				key = new Org.BouncyCastle.OpenSsl.PemReader(new System.IO.StringReader(GetPrivateKeyPem(name))).ReadObject();
			}
			catch (Exception)
			{
				throw new EdiException(289, "Unable to parse private key");
			}
			return CertificateHelper.ToPrivateKey(key is Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair ? pair.Private : (Org.BouncyCastle.Crypto.AsymmetricKeyParameter)key);
		}

		/// <summary>The public key object of the certificate found by subject ("*" any) or DER, the last that matches, null when none (as PfxCertificateStore's override finds it).</summary>
		public virtual AsymmetricKey FindCertificate(string name, byte[] keyID)
		{
			StoreCertificateEntry cert = null;
			for (int i = 0; i < doe.Count; i++)
			{
				StoreCertificateEntry entry = (StoreCertificateEntry)doe[i];
				if (name.Equals("*") || o(entry.doj).IndexOf(name, StringComparison.Ordinal) > -1 || StringUtil2.z(keyID, V(entry.doj)))
					cert = entry;
			}
			return cert == null ? null : E(cert.doj);
		}

		/// <summary>A certificate's public key object (PfxCertificateStore.FindCertificate returns E(certificate) of the entry it found).</summary>
		protected internal AsymmetricKey E(StoreCertificate certificate)
		{
			return CertificateHelper.ToKeyObject(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.Encoded).GetPublicKey());
		}

		public virtual void ListCertificates(CertificateManager list)
		{
			for (int i = 0; i < doe.Count; i++)
			{
				StoreCertificate certificate = ((StoreCertificateEntry)doe[i]).doj;
				list.WriteCertificateBoolLine(StringUtil2.S(V(certificate), "CERTIFICATE"), o(certificate), x(certificate), a(certificate), ContainsKey(((StoreCertificateEntry)doe[i]).Y));
			}
		}

		public virtual void BuildStore(string subject, int rsaKeySize, int validityTimeInDays, int flags, CertificateHandle usages, ClientInfo altNames, ObjectList3 extensions, string subjectSignatureHashName, int signatureScheme, string gost2012PublicParamSet, string gost2012KeyAlgorithm)
		{
			throw new EdiException(702, "Not implemented.");
		}

		public virtual void sX()
		{
			doe.Clear();
			keyBytes = null;
		}

		public void Dispose() { sX(); }

		public void Close() { sX(); }

		/// <summary>A certificate's subject name (PfxCertificateStore finds a certificate by it).</summary>
		public static string o(StoreCertificate certificate) { return certificate.Certificate.Subject; }

		/// <summary>A certificate as PEM text (PfxCertificateStore.GetCertificateData gives it; CertificateHandle.GetFingerprint loads a handle of that text's bytes, type 9).</summary>
		public static string J(StoreCertificate certificate) { return StringUtil2.xh(StringUtil2.S(certificate.Encoded, "CERTIFICATE")); }

		/// <summary>A certificate's DER (PfxCertificateStore writes it as PEM and compares a key id with it).</summary>
		public byte[] V(StoreCertificate certificate) { return certificate.Encoded; }

		public string x(StoreCertificate certificate) { return certificate.Certificate.Issuer; }

		public string a(StoreCertificate certificate) { return certificate.Certificate.SignatureAlgorithm.FriendlyName ?? certificate.Certificate.SignatureAlgorithm.Value; }
	}

	/// <summary>A store's certificate entry (PfxCertificateStore.ParseSafeContents): Y its alias (localKeyId), i its friendly name, doj the certificate.</summary>
	internal sealed class StoreCertificateEntry
	{
		public string Y = "";
		public string i = "";
		public StoreCertificate doj;
	}

	/// <summary>A store's X.509 certificate: Decode takes its DER (PfxCertificateStore decodes a certBag's value with it), read over the platform's certificate.</summary>
	internal sealed class StoreCertificate
	{
		internal byte[] Encoded = new byte[0];
		internal X509Certificate2 Certificate;

		public void Decode(byte[] data)
		{
			Encoded = StringUtil2.n(data);
			Certificate = X509CertificateLoader.LoadCertificate(Encoded);
		}
	}
}
