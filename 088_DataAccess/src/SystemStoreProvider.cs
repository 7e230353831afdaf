using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;
using BcCms = Org.BouncyCastle.Asn1.Cms;

namespace DataAccess
{
	/// <summary>
	/// The PKCS#7 certificate store: CertificateHandle and CertificateManager make it for store types 11 and 12
	/// (P7BFILE, P7BBLOB in CertificateHelper's type list), its certificates those of a certs-only SignedData, DER or PEM
	/// (over BouncyCastle's reader). x() starts such a bundle as a CMS ContentInfo and a(bundle, certificate) adds a
	/// certificate to it, as CertificateHandle.GetPkcs7Bundle writes its chain.
	/// </summary>
	internal sealed class SystemStoreProvider : TokenStoreProvider
	{
		private const string SignedDataOid = "1.2.840.113549.1.7.2";

		public override void LoadStore(int dataType, byte[] store, string pass)
		{
			dog = pass ?? "";
			P = StringUtil2.n(store);
			dof = dataType;
			doe.Clear();
			foreach (X509Certificate certificate in new X509CertificateParser().ReadCertificates(ReadContent(dataType, store)))
			{
				AddCertificate(certificate.GetEncoded());
			}
		}

		/// <summary>An empty certs-only bundle: a ContentInfo of type signedData.</summary>
		public static CertBundleBuilder x()
		{
			CertBundleBuilder bundle = new CertBundleBuilder();
			bundle.f.Y = SignedDataOid;
			bundle.T.A = Content(new List<Asn1Encodable>());
			return bundle;
		}

		/// <summary>Adds a certificate's DER to the bundle's SignedData.</summary>
		public static void a(CertBundleBuilder bundle, byte[] certificate)
		{
			List<Asn1Encodable> certificates = new List<Asn1Encodable>();
			Asn1Set present = BcCms.SignedData.GetInstance(Asn1Object.FromByteArray(bundle.T.A.GetEncoded())).Certificates;
			if (present != null)
			{
				foreach (Asn1Encodable item in present)
				{
					certificates.Add(item);
				}
			}
			certificates.Add(Asn1Object.FromByteArray(certificate));
			bundle.T.A = Content(certificates);
		}

		// SignedData (RFC 5652 5.1) with no digest algorithms and no signers, the certificates in its [0] set.
		private static Asn1Element Content(List<Asn1Encodable> certificates)
		{
			BcCms.SignedData signedData = new BcCms.SignedData(new DerSet(), new BcCms.ContentInfo(BcCms.CmsObjectIdentifiers.Data, null), new DerSet(certificates.ToArray()), null, new DerSet());
			Asn1Element element = new Asn1Element();
			element.SetExpectedTag(48);
			element.Decode(signedData.GetDerEncoded());
			return element;
		}
	}
}
