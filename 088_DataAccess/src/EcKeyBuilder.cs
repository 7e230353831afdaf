using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The certificate reader of CertificateValidator and the EC key loader of JwtAssertionBuilder, following
	/// its twin in 090 (src/EcdsaKeyFactory.cs, whose CertificateValidator calls it at the same places under other
	/// short names): a store of a type (U: 9 a certificate or public key blob, also PEM text; 2 a PFX file) given as bytes
	/// (l) or text (k), listed (S) to the listener (f or the constructor, an IBatchWriter: WriteBatchFlagged with each
	/// certificate's encoding, subject, issuer, status and whether it holds a private key); a certificate selected by its
	/// encoding (M) tells its subject (g), subject alternative names (w), issuer (V), expiry (f, CertificateHandle's
	/// "dd-MMM-yyyy HH:mm:ss") and SHA-1 (D) and SHA-256 (M) fingerprints as hex; a() forgets the store and the selection.
	/// LoadCertificate loads a signing certificate as RsaJwsSigner does and GetKey gives it to EcdsaSigner.SetKey.
	/// </summary>
	internal sealed class EcKeyBuilder
	{
		private IBatchWriter listener;
		private int storeType = 99;
		private byte[] store;
		private X509Certificate2 certificate;
		private CertificateHandle signingCertificate;

		public EcKeyBuilder()
		{
		}

		public EcKeyBuilder(IBatchWriter listener)
		{
			this.listener = listener;
		}

		public void f(IBatchWriter value) { listener = value; }

		public void U(int type) { storeType = type; }

		public void l(byte[] data) { store = data; }

		public void k(string text) { store = Encoding.ASCII.GetBytes(text ?? ""); }

		/// <summary>Lists the store's certificates to the listener.</summary>
		public void S()
		{
			if (store == null)
			{
				throw new EdiException(202, "No certificate store is set.");
			}
			X509Certificate2Collection certificates = new X509Certificate2Collection();
			string text = Encoding.ASCII.GetString(store);
			if (text.Contains("-----BEGIN"))
			{
				certificates.ImportFromPem(text);
			}
			else if (storeType == 2 || X509Certificate2.GetCertContentType(store) == X509ContentType.Pfx)
			{
				certificates = X509CertificateLoader.LoadPkcs12Collection(store, null);
			}
			else
			{
				certificates.Import(store);
			}
			foreach (X509Certificate2 item in certificates)
			{
				if (listener != null)
				{
					listener.WriteBatchFlagged(item.RawData, item.Subject, item.Issuer, "", item.HasPrivateKey);
				}
			}
		}

		/// <summary>Selects the certificate of the encoding given.</summary>
		public void M(byte[] encoded) { certificate = X509CertificateLoader.LoadCertificate(encoded); }

		public void a()
		{
			store = null;
			certificate = null;
			storeType = 99;
		}

		public string g() { return Selected().Subject; }

		public string V() { return Selected().Issuer; }

		public string f() { return Selected().NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }

		public string w()
		{
			foreach (X509Extension extension in Selected().Extensions)
			{
				if (extension.Oid != null && extension.Oid.Value == "2.5.29.17")
				{
					return extension.Format(false);
				}
			}
			return "";
		}

		public string D() { return Convert.ToHexString(SHA1.HashData(Selected().RawData)); }

		public string M() { return Convert.ToHexString(SHA256.HashData(Selected().RawData)); }

		public void LoadCertificate(int storeType, byte[] store, string password, string subject) { signingCertificate = new CertificateHandle(storeType, store, password, subject); }

		public void LoadCertificate(int storeType, byte[] store, string password, string subject, string settings) { signingCertificate = new CertificateHandle(storeType, store, password, subject, settings); }

		public void LoadCertificate(int storeType, string store, string password, string subject) { signingCertificate = new CertificateHandle(storeType, store, password, subject); }

		public void LoadCertificate(int storeType, string store, string password, string subject, string settings) { signingCertificate = new CertificateHandle(storeType, store, password, subject, settings); }

		/// <summary>The loaded certificate, whose private key EcdsaSigner signs with.</summary>
		public CertificateHandle GetKey() { return signingCertificate; }

		private X509Certificate2 Selected()
		{
			if (certificate == null)
			{
				throw new EdiException(202, "No certificate is selected.");
			}
			return certificate;
		}
	}
}
