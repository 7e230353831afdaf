using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace DataAccess
{
	/// <summary>
	/// A certificate read into the parts its callers walk: X.Y the certificate (q its DER, which CertificateHandle.GetChain
	/// writes as PEM), X.Y.f its TBSCertificate (OcspRequestBuilder's CertID: f.L.h the subject's DER for the name hash, f.t the
	/// subject public key whose f is its BIT STRING for the key hash and dvq.Y its key bytes for a by-key responder id, f.E.Y the
	/// serial; CertificateHandle reads the key's algorithm OID f.t.Y.B.Y and the signature algorithm's f.dvr.B.Y), over BouncyCastle.
	/// </summary>
	internal sealed class CertificateParser
	{
		public readonly CertificateDocument X;

		public CertificateParser(byte[] data)
		{
			X = new CertificateDocument(data);
		}
	}

	/// <summary>The parsed certificate under CertificateParser.X: Y the certificate.</summary>
	internal sealed class CertificateDocument
	{
		public readonly CertificateElement Y;

		public CertificateDocument(byte[] data)
		{
			Y = new CertificateElement(data);
		}
	}

	/// <summary>A certificate: q its DER, f its TBSCertificate's fields.</summary>
	internal sealed class CertificateElement
	{
		private readonly byte[] encoded;
		public readonly CertFields f;

		public CertificateElement(byte[] data)
		{
			X509CertificateStructure certificate = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(data));
			encoded = certificate.GetDerEncoded();
			f = new CertFields(certificate.TbsCertificate);
		}

		public byte[] q() { return encoded; }
	}

	/// <summary>A TBSCertificate's fields as OcspRequestBuilder and CertificateHandle read them: L the subject, t the subject public key, E the serial, dvr the signature algorithm.</summary>
	internal sealed class CertFields
	{
		public readonly CertName L = new CertName();
		public readonly CertKeyInfo t = new CertKeyInfo();
		public readonly Asn1BigInteger E = new Asn1BigInteger();
		public readonly AlgorithmIdentifier dvr = new AlgorithmIdentifier();

		public CertFields(TbsCertificateStructure tbs)
		{
			L.h = tbs.Subject.GetDerEncoded();
			L.a.Decode(L.h);
			t.Y.algorithmOid.Y = tbs.SubjectPublicKeyInfo.Algorithm.Algorithm.Id;
			DerBitString key = tbs.SubjectPublicKeyInfo.PublicKey;
			byte[] bits = key.GetBytes();
			byte[] content = new byte[bits.Length + 1];
			content[0] = (byte)key.PadBits;
			Array.Copy(bits, 0, content, 1, bits.Length);
			t.f.Content = content;
			t.dvq.Y = bits;
			E.Y = tbs.SerialNumber.Value.ToByteArray();
			dvr.algorithmOid.Y = tbs.Signature.Algorithm.Id;
		}
	}

	/// <summary>A certificate's subject: h its DER (OcspRequestBuilder hashes it into the CertID's name hash), a the Name element (it compares a responder's name with it).</summary>
	internal sealed class CertName
	{
		public byte[] h;
		public readonly RdnSequenceList a = new RdnSequenceList();
	}

	/// <summary>A certificate's subject public key: Y its algorithm, f its BIT STRING, dvq its key bits (OcspRequestBuilder's key hashes).</summary>
	internal sealed class CertKeyInfo
	{
		public readonly AlgorithmIdentifier Y = new AlgorithmIdentifier();
		public readonly Asn1BitString f = new Asn1BitString();
		public readonly CertKeyBits dvq = new CertKeyBits();
	}

	/// <summary>The key bits of a subject public key without the unused-bits byte (RFC 6960 4.1.1's key hash input).</summary>
	internal sealed class CertKeyBits
	{
		public byte[] Y;
	}

	/// <summary>
	/// A key of a certificate document or of CertificateManager's CSR key list: its alias (SetAlias; "CSRKey"), the key
	/// pair over BouncyCastle's parameters, HasPrivateKey whether it holds the private part (CertificateManager refuses a
	/// public-only CSRKey).
	/// </summary>
	internal sealed class PublicKeyInfo2
	{
		internal string Alias = "";
		internal AsymmetricKeyParameter PrivateKey;
		internal AsymmetricKeyParameter PublicKey;

		public void SetAlias(string alias) { Alias = alias; }

		public bool HasPrivateKey() { return PrivateKey != null; }
	}

	/// <summary>
	/// A certificate document, as CertificateHandle loads a store's bytes into it: f(data, password) reads a PKCS#12 file or
	/// PEM text (certificates and a private key) or one DER certificate; V(subject) picks the certificate whose subject holds the
	/// text ("*" the first), V() gives it; LV() its certificates, Y(text) reads PEM certificates (GetChain's extra ones); g() whether
	/// it holds a key, LL() that key; FindKey, AddKey and RemoveKey keep keys by alias (CertificateManager's CSRKey).
	/// </summary>
	internal sealed partial class PfxDocument
	{
		private readonly ObjectList3 certificates = new ObjectList3();
		private readonly List<PublicKeyInfo2> keys = new List<PublicKeyInfo2>();
		private CertificateParser selected;
		private bool anyKey;
		private int type;

		public void f(byte[] data, string password)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			if (data[0] == 0x30)
			{
				// PKCS#12's PFX begins with its version INTEGER, a certificate with its TBSCertificate SEQUENCE.
				if (!(Asn1Sequence.GetInstance(Asn1Object.FromByteArray(data))[0] is DerInteger))
				{
					certificates.Add(new CertificateParser(data));
					type = 9;
					return;
				}
				type = 3;
				Pkcs12Store store = new Pkcs12StoreBuilder().Build();
				store.Load(new MemoryStream(data), (password ?? "").ToCharArray());
				foreach (string alias in store.Aliases)
				{
					if (store.IsKeyEntry(alias))
					{
						PublicKeyInfo2 key = new PublicKeyInfo2();
						key.Alias = alias;
						key.PrivateKey = store.GetKey(alias).Key;
						X509CertificateEntry entry = store.GetCertificate(alias);
						key.PublicKey = entry == null ? null : entry.Certificate.GetPublicKey();
						keys.Add(key);
					}
					X509CertificateEntry certificate = store.GetCertificate(alias);
					if (certificate != null)
					{
						certificates.Add(new CertificateParser(certificate.Certificate.GetEncoded()));
					}
				}
				return;
			}
			Y(StringUtil2.xh(data), password);
			type = 7;
		}

		/// <summary>The store type of what f read, by CertificateHandle's numbers (its type 99 asks): 3 PKCS#12 (PFXBLOB), 7 PEM text (PEMKEY_BLOB), 9 a DER certificate (as CertificateHandle(byte[]) loads one).</summary>
		public int Y() { return type; }

		/// <summary>Lets LL() fall back on the document's first key when none is the picked certificate's (CertificateHandle's LoadAnyPFXKey, as PfxCertificateStore's FallbackToFirst).</summary>
		public void Lr() { anyKey = true; }

		/// <summary>The PEM certificates of a text (CertificateHandle.GetChain's extra certificates).</summary>
		public void Y(string text) { Y(text, ""); }

		// The certificates and private keys of PEM text (f's PEM store, Y(text)'s certificates), an encrypted key opened with the password.
		private void Y(string text, string password)
		{
			object read;
			Org.BouncyCastle.OpenSsl.PemReader reader = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(text), new PemPassword(password));
			while ((read = reader.ReadObject()) != null)
			{
				if (read is Org.BouncyCastle.X509.X509Certificate certificate)
				{
					certificates.Add(new CertificateParser(certificate.GetEncoded()));
				}
				else if (read is AsymmetricCipherKeyPair pair)
				{
					keys.Add(new PublicKeyInfo2 { PrivateKey = pair.Private, PublicKey = pair.Public });
				}
				else if (read is AsymmetricKeyParameter key && key.IsPrivate)
				{
					keys.Add(new PublicKeyInfo2 { PrivateKey = key });
				}
			}
		}

		/// <summary>Picks the certificate whose subject holds the text, "*" the first (CertificateHandle after f).</summary>
		public void V(string subject)
		{
			selected = null;
			for (int i = 0; i < certificates.Count && selected == null; i++)
			{
				CertificateParser certificate = (CertificateParser)certificates[i];
				if (subject == "*" || X509Name.GetInstance(Asn1Object.FromByteArray(certificate.X.Y.f.L.h)).ToString().IndexOf(subject, StringComparison.Ordinal) > -1)
				{
					selected = certificate;
				}
			}
		}

		public CertificateParser V() { return selected; }

		public ObjectList3 LV() { return certificates; }

		public bool g() { return keys.Count > 0; }

		/// <summary>The document's key: the one of the picked certificate's public key (any, with Lr, when none is), the first when no certificate is picked.</summary>
		public PublicKeyInfo2 LL()
		{
			if (selected != null)
			{
				foreach (PublicKeyInfo2 key in keys)
				{
					if (key.PublicKey != null && StringUtil2.z(Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key.PublicKey).PublicKey.GetBytes(), selected.X.Y.f.t.dvq.Y))
					{
						return key;
					}
				}
			}
			return keys.Count > 0 && (selected == null || anyKey) ? keys[0] : null;
		}

		public PublicKeyInfo2 FindKey(string alias) { return keys.Find(key => key.Alias == alias); }

		public void AddKey(PublicKeyInfo2 key) { keys.Add(key); }

		public void RemoveKey(string alias) { keys.RemoveAll(key => key.Alias == alias); }

		// The password the PEM reader asks for an encrypted key.
		private sealed class PemPassword : Org.BouncyCastle.OpenSsl.IPasswordFinder
		{
			private readonly string password;

			public PemPassword(string password) { this.password = password ?? ""; }

			public char[] GetPassword() { return password.ToCharArray(); }
		}
	}
}
