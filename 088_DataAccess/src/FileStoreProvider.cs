using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	/// <summary>
	/// The platform's certificate stores: CertificateHandle and CertificateManager make it for store types 0 and 1
	/// (USER and MACHINE), and CertificateManager.ValidateChain loads location 0 or 1 with a store name ("Root", "CA") as the
	/// store's bytes and finds a chain's anchor in it by issuer or subject (tP, reading the record's issuer and DER). Its
	/// certificates are the store's, each entry's alias its thumbprint, so the key of a found certificate is that
	/// certificate's own; Ws exports them as a PFX with the given password (CertificateHandle.ExportCertificate loads that).
	/// </summary>
	internal sealed class FileStoreProvider : TokenStoreProvider
	{
		private X509Certificate2Collection certificates = new X509Certificate2Collection();

		public override void LoadStore(int dataType, byte[] store, string pass)
		{
			dog = pass ?? "";
			P = StringUtil2.n(store);
			dof = dataType;
			doe.Clear();
			string name = StringUtil2.xE(store);
			using (X509Store platformStore = new X509Store(name.Length == 0 ? "MY" : name, dataType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser))
			{
				platformStore.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
				certificates = platformStore.Certificates;
			}
			foreach (X509Certificate2 certificate in certificates)
			{
				StoreCertificate entryCertificate = new StoreCertificate();
				entryCertificate.Decode(certificate.RawData);
				StoreCertificateEntry entry = new StoreCertificateEntry();
				entry.Y = certificate.Thumbprint;
				entry.i = certificate.FriendlyName;
				entry.doj = entryCertificate;
				doe.Add(entry);
			}
		}

		private X509Certificate2 Find(string thumbprint)
		{
			foreach (X509Certificate2 certificate in certificates)
			{
				if (certificate.Thumbprint == thumbprint)
				{
					return certificate;
				}
			}
			return null;
		}

		public override bool ContainsKey(string name)
		{
			X509Certificate2 certificate = Find(name);
			return certificate != null && certificate.HasPrivateKey;
		}

		public override string GetFriendlyName(string name)
		{
			X509Certificate2 certificate = Find(name);
			return certificate == null ? "" : certificate.FriendlyName;
		}

		/// <summary>The certificate's private key as PKCS#8 PEM, when the platform lets it be exported.</summary>
		public override string GetPrivateKeyPem(string name)
		{
			X509Certificate2 certificate = Find(name);
			AsymmetricAlgorithm key = certificate == null ? null : (AsymmetricAlgorithm)certificate.GetRSAPrivateKey() ?? (AsymmetricAlgorithm)certificate.GetECDsaPrivateKey() ?? certificate.GetDSAPrivateKey();
			if (key == null)
			{
				throw new EdiException(289, "Unable to parse private key");
			}
			using (key)
			{
				return new string(PemEncoding.Write("PRIVATE KEY", key.ExportPkcs8PrivateKey()));
			}
		}

		/// <summary>The first certificate with a key's type by PfxCertificateStore's numbers (1 RSA, 2 DSA, 3 EC), -1 none.</summary>
		public override int GetKeyType()
		{
			foreach (X509Certificate2 certificate in certificates)
			{
				if (certificate.HasPrivateKey)
				{
					switch (certificate.PublicKey.Oid.Value)
					{
						case "1.2.840.113549.1.1.1": return 1;
						case "1.2.840.10040.4.1": return 2;
						case "1.2.840.10045.2.1": return 3;
					}
				}
			}
			return -1;
		}

		/// <summary>The store's certificates, with their keys, as a PFX under the password.</summary>
		public byte[] Ws(string password)
		{
			return certificates.Export(X509ContentType.Pkcs12, password);
		}
	}
}
