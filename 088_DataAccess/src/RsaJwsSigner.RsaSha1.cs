using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// OAuthClient's RSA-SHA1 calls of the signer, as the one caller and 087's twin make them (OAuthSession2 calls
	/// RsaSigner's G, s, n, O, Q, a, k, X, i in the same order): M the text to sign (the signature base string), D the hash
	/// algorithm (0, SHA-1), f() starts the certificate afresh, then four texts in LoadCertificate's order - f the store
	/// type's name, g the store, V the password, w the subject ("*" when none is set, as a certificate subject defaults) -
	/// Y loads that certificate and signs, and V() gives the signature. The four texts' roles come from the caller's order
	/// and its "*" default; the names around them disagree (OAuthClient calls them subject, issuer, audience and scope,
	/// 087's OAuthSession2 certStore, certStoreType, certSubject and certPassword), so neither settles more.
	/// </summary>
	internal sealed partial class RsaJwsSigner
	{
		private string storeTypeName = "";

		private string store = "";

		private string storePassword = "";

		private string storeSubject = "*";

		// 087's RsaSigner call G: the input text (OAuthClient passes the signature base string).
		public void M(string text) { SetInputText(text); }

		// 087's RsaSigner call s: the hash algorithm (OAuthClient passes 0, SHA-1 for RSA-SHA1).
		public void D(int algorithm) { SetHashAlgorithm(algorithm); }

		// 087's RsaSigner call n: called before the four certificate texts, so it starts them afresh (the caller settles it).
		public void f()
		{
			this.certificate = null;
			this.storeTypeName = "";
			this.store = "";
			this.storePassword = "";
			this.storeSubject = "*";
		}

		// 087's RsaSigner call O: the certificate store type's name (StringUtil.ParseCertStoreType; the caller settles it).
		public void f(string value) { this.storeTypeName = value ?? ""; }

		// 087's RsaSigner call Q: the certificate store (a path or the store's text).
		public void g(string value) { this.store = value ?? ""; }

		// 087's RsaSigner call a: the certificate store's password.
		public void V(string value) { this.storePassword = value ?? ""; }

		// 087's RsaSigner call k: the certificate subject (OAuthClient gives "*" when none is set).
		public void w(string value) { this.storeSubject = value ?? "*"; }

		// 087's RsaSigner call X: loads the certificate the four texts name and signs the input text.
		public void Y()
		{
			int storeType = StringUtil.ParseCertStoreType(this.storeTypeName);
			if (storeType == -1)
			{
				throw new CryptographicException("Invalid certificate store type: " + this.storeTypeName + ".");
			}
			LoadCertificate(storeType, this.store, this.storePassword, this.storeSubject);
			Sign();
		}

		// 087's RsaSigner call i: the signature (OAuthClient stores it with SetRsaKey).
		public byte[] V() { return GetSignature(); }
	}
}
