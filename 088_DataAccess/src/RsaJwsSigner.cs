using System;
using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The RSA signer of a JWT assertion (JwtAssertionBuilder's RS256, RS384 and RS512): the certificate is loaded as
	/// the provider's CertificateHandle loads one (store type, store as bytes or text, password, subject and optional
	/// settings), the input text is signed with its private key (PKCS#1 v1.5 over SHA-256, SHA-384 or SHA-512: hash
	/// algorithm 2, 3 or 4, as JwtAssertionBuilder names them; SHA-256 when none is set), and the signature is read back.
	/// A certificate without a private key, or none loaded, cannot sign (CryptographicException). The first
	/// constructor argument is the component's listener, which no caller gives; the second its owner, as the other
	/// components take them. OAuthClient's short-named calls (M, D, f, g, V, w, Y, V()) are in RsaJwsSigner.RsaSha1.cs;
	/// SslComponentAccessor's S is not written: no caller or twin shows it. Hash algorithm 0 is SHA-1 (OAuth's RSA-SHA1).
	/// </summary>
	internal sealed partial class RsaJwsSigner
	{
		private int hashAlgorithm = 2;

		private CertificateHandle certificate;

		private string inputText = "";

		private byte[] signature = new byte[0];

		public RsaJwsSigner()
			: this(null, null)
		{
		}

		public RsaJwsSigner(object listener, object owner)
		{
		}

		public void SetHashAlgorithm(int algorithm) { this.hashAlgorithm = algorithm; }

		public void LoadCertificate(int storeType, byte[] store, string password, string subject) { this.certificate = new CertificateHandle(storeType, store, password, subject); }

		public void LoadCertificate(int storeType, byte[] store, string password, string subject, string settings) { this.certificate = new CertificateHandle(storeType, store, password, subject, settings); }

		public void LoadCertificate(int storeType, string store, string password, string subject) { this.certificate = new CertificateHandle(storeType, store, password, subject); }

		public void LoadCertificate(int storeType, string store, string password, string subject, string settings) { this.certificate = new CertificateHandle(storeType, store, password, subject, settings); }

		public void SetInputText(string text) { this.inputText = text ?? ""; }

		public byte[] GetSignature() { return this.signature; }

		public void Sign()
		{
			if (this.certificate == null || !this.certificate.HasPrivateKey())
			{
				throw new CryptographicException("The certificate has no private key to sign with.");
			}
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportFromPem(this.certificate.GetPrivateKeyText());
				this.signature = rsa.SignData(Encoding.UTF8.GetBytes(this.inputText), HashName(this.hashAlgorithm), RSASignaturePadding.Pkcs1);
			}
		}

		private static HashAlgorithmName HashName(int algorithm)
		{
			switch (algorithm)
			{
				case 0: return HashAlgorithmName.SHA1;
				case 3: return HashAlgorithmName.SHA384;
				case 4: return HashAlgorithmName.SHA512;
				default: return HashAlgorithmName.SHA256;
			}
		}
	}
}
