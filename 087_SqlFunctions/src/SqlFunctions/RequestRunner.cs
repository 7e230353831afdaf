using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SqlFunctions
{
	/// <summary>What the certificate reader tells of each certificate it lists (CertificateValidator's CertificateCollector).</summary>
	internal partial interface IResponseSink
	{
		void OnCertificate(byte[] certificate, string subject, string issuer, string type, bool isServer);
	}

	/// <summary>
	/// The certificate reader of CertificateValidator (db2.cs), the twin of 090's EcdsaKeyFactory, which
	/// OAuthClient.SslValidation.cs calls in the same steps: a store of a type (Q: 9 a certificate or public key blob, also PEM text; 2 a PFX
	/// file; 99 any) given as bytes (T) or text (s), listed (f) to the sink (the constructor's or j) one certificate each; a
	/// certificate selected by its encoding (n) tells its SHA-1 (H) and SHA-256 (m) fingerprints as hex, which the caller
	/// compares with the trusted ones; e forgets the store and the selection.
	/// </summary>
	internal sealed class RequestRunner
	{
		private IResponseSink sink;
		private int storeType = 99;
		private byte[] store;
		private X509Certificate2 certificate;

		public RequestRunner()
		{
		}

		public RequestRunner(IResponseSink sink)
		{
			this.sink = sink;
		}

		public void j(IResponseSink value) { this.sink = value; }

		public void Q(int type) { this.storeType = type; }

		public void T(byte[] data) { this.store = data; }

		public void s(string text) { this.store = Encoding.ASCII.GetBytes(text ?? ""); }

		/// <summary>Lists the store's certificates to the sink.</summary>
		public void f()
		{
			if (this.store == null)
			{
				throw new ProviderException("RequestRunner", "No certificate store is set.");
			}
			X509Certificate2Collection certificates = new X509Certificate2Collection();
			string text = Encoding.ASCII.GetString(this.store);
			if (text.Contains("-----BEGIN"))
			{
				certificates.ImportFromPem(text);
			}
			else if (this.storeType == 2 || X509Certificate2.GetCertContentType(this.store) == X509ContentType.Pfx)
			{
				certificates = X509CertificateLoader.LoadPkcs12Collection(this.store, null);
			}
			else
			{
				certificates.Import(this.store);
			}
			foreach (X509Certificate2 item in certificates)
			{
				if (this.sink != null)
				{
					this.sink.OnCertificate(item.RawData, item.Subject, item.Issuer, "", item.HasPrivateKey);
				}
			}
		}

		/// <summary>Selects the certificate of the encoding given.</summary>
		public void n(byte[] encoded) { this.certificate = X509CertificateLoader.LoadCertificate(encoded); }

		public void e()
		{
			this.store = null;
			this.certificate = null;
			this.storeType = 99;
		}

		public string H() { return Convert.ToHexString(SHA1.HashData(Selected().RawData)); }

		public string m() { return Convert.ToHexString(SHA256.HashData(Selected().RawData)); }

		private X509Certificate2 Selected()
		{
			if (this.certificate == null)
			{
				throw new ProviderException("RequestRunner", "No certificate is selected.");
			}
			return this.certificate;
		}
	}
}
