using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// What a certificate store tells as it is listed (CertificateValidator's CertificateCollector implements it): each
	/// certificate (encoded, subject, issuer, status, whether it holds a private key) and the reader's other notices.
	/// </summary>
	internal interface ICertificateCallbacks
	{
		void OnDataChunk(byte[] data, string subject, string issuer, string status, int offset, int length);

		void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool accepted);

		void OnStatus(int code, string description);

		void OnError(string source, int code, string description, int detail);

		void OnMessage(string message);

		void OnDetail(int code, string name, string value);
	}

	/// <summary>
	/// The certificate reader of CertificateValidator (held by no part) over .NET's X509
	/// classes: a store of a type (P: 9 a certificate or public key blob, also PEM text; 2 a PFX file, 99 any file or
	/// blob) given as bytes (M) or text (c), listed (B) to the callbacks (S or the constructor) one certificate each;
	/// a certificate selected by its encoding (g) tells its subject (i), subject alternative names (M), issuer (F),
	/// expiry (H) and SHA-1 (o) and SHA-256 (j) fingerprints as hex; r forgets the store and the selection; H(setting)
	/// takes a config setting and gives none back.
	/// </summary>
	internal sealed class EcdsaKeyFactory
	{
		private ICertificateCallbacks callbacks;
		private int storeType = 99;
		private byte[] store;
		private X509Certificate2 certificate;

		public EcdsaKeyFactory()
		{
		}

		public EcdsaKeyFactory(ICertificateCallbacks callbacks)
		{
			this.callbacks = callbacks;
		}

		public void S(ICertificateCallbacks value) { callbacks = value; }

		public void P(int type) { storeType = type; }

		public void M(byte[] data) { store = data; }

		public void c(string text) { store = Encoding.ASCII.GetBytes(text ?? ""); }

		/// <summary>Lists the store's certificates to the callbacks.</summary>
		public void B()
		{
			if (store == null)
			{
				throw new AdapterException("No certificate store is set.", null);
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
				if (callbacks != null)
				{
					callbacks.OnCertificate(item.RawData, item.Subject, item.Issuer, "", item.HasPrivateKey);
				}
			}
		}

		/// <summary>Selects the certificate of the encoding given.</summary>
		public void g(byte[] encoded) { certificate = X509CertificateLoader.LoadCertificate(encoded); }

		public void r()
		{
			store = null;
			certificate = null;
			storeType = 99;
		}

		public string i() { return Selected().Subject; }

		public string F() { return Selected().Issuer; }

		public string H() { return Selected().NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }

		public string M()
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

		public string o() { return Convert.ToHexString(SHA1.HashData(Selected().RawData)); }

		public string j() { return Convert.ToHexString(SHA256.HashData(Selected().RawData)); }

		public string H(string setting) { return ""; }

		private X509Certificate2 Selected()
		{
			if (certificate == null)
			{
				throw new AdapterException("No certificate is selected.", null);
			}
			return certificate;
		}
	}
}
