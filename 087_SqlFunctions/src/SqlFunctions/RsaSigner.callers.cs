namespace SqlFunctions
{
	/// <summary>
	/// RsaSigner's members as its two callers call them, which differ in shape: JwtAssertionBuilder (088's
	/// RsaJwsSigner: SetCertificate from a store, SetInput, Sign, GetSignature) and OAuthSession2's RSA-SHA1 signature (no
	/// twin writes its short names; 088's OAuthClient calls RsaJwsSigner in the same order: the text, the hash algorithm, a
	/// call without arguments, the certificate's four settings, the signing, the signature). Both hash the text given and
	/// sign the digest with the certificate's private key (Process).
	/// </summary>
	internal sealed partial class RsaSigner
	{
		private string storeText;

		private int storeTypeCode;

		private string storeSubject;

		private string storePassword;

		// OAuthSession2's new RsaSigner(): no listener, as JwtAssertionBuilder's (null, new object())
		public RsaSigner() : this(null, new object())
		{
		}

		// JwtAssertionBuilder.SetInput, OAuthSession2's G(base string): the text to hash and sign, UTF-8
		public void SetInput(string text)
		{
			SetHashValue(ByteUtility.vf(text));
		}

		public void G(string text)
		{
			SetInput(text);
		}

		// OAuthSession2's s(0): the hash algorithm (0 SHA1, as RSA-SHA1 names it; CryptoHelpers.GetHashAlgorithmName's codes)
		public void s(int algorithm)
		{
			SetHashAlgorithm(algorithm);
		}

		// OAuthSession2's n() before the certificate's settings: drops a certificate and key set before
		public void n()
		{
			this.certificate = null;
			this.key.ResetBuffers();
			this.storeText = this.storeSubject = this.storePassword = null;
			this.storeTypeCode = 0;
		}

		// OAuthSession2's O, Q, a, k: the certificate store, its type by name (StringUtil2.Qs), subject and password, as
		// OAuthSession2's getters name them (GetConsumerSecret the store, GetRequestToken its type, GetUserName the subject)
		public new void O(string store)
		{
			this.storeText = store;
		}

		public void Q(string storeType)
		{
			this.storeTypeCode = StringUtil2.Qs(storeType);
		}

		public void a(string subject)
		{
			this.storeSubject = subject;
		}

		public void k(string password)
		{
			this.storePassword = password;
		}

		// OAuthSession2's X(): loads the certificate so set and signs the text
		public new void X()
		{
			SetCertificate(this.storeTypeCode, this.storeText, this.storePassword, this.storeSubject);
			Process();
		}

		// OAuthSession2's i(): the signature
		public byte[] i()
		{
			return GetSignature();
		}

		// JwtAssertionBuilder: the certificate from a store (088's RsaJwsSigner.LoadCertificate)
		public void SetCertificate(int storeType, string store, string password, string subject)
		{
			SetCertificate(new Certificate(storeType, store, password, subject));
		}

		// JwtAssertionBuilder with no password: the same load; its setting "UseInternalSecurityAPI=true" asks for the
		// loader that .NET's certificate classes are here anyway
		public void SetCertificateWithConfig(int storeType, string store, string password, string subject, string settings)
		{
			SetCertificate(storeType, store, password, subject);
		}
	}

	/// <summary>JwtAssertionBuilder's signer.Sign(): RsaSigner's own Sign is private (it signs a digest already
	/// computed), so the caller's call reaches this one, which hashes the input and signs (Process).</summary>
	internal static class RsaSignerCalls
	{
		// JwtAssertionBuilder.Sign: hash the input text and sign it (088's RsaJwsSigner.Sign)
		public static void Sign(this RsaSigner signer)
		{
			signer.Process();
		}
	}
}
