/*
 * Holds client connection settings in private fields behind get/set pairs. String fields start
 * empty, the digest starts as EmptyBytes.hmj and the credentials start as a new ObjectList3.
 * timeout and pin have setters but no getters here.
 */
namespace DataAccess
{
	internal sealed class ClientInfo
	{
		private int timeout;
		private bool isEnabled;
		private byte[] digest = EmptyBytes.hmj;
		private string host = "";
		private string realm = "";
		private string nickname = "";
		private string resource = "";
		private string domainName = "";
		private string authority = "";
		private string language = "";
		private string encoding = "";
		private string algorithm = "";
		private string secret = "";
		private string scope = "";
		private string pin = "";
		private string signature = "";
		private string token = "";
		private string nonce = "";
		private ObjectList3 credentials = new ObjectList3();
		internal ClientInfo()
		{
		}
		public string GetToken()
		{
			return this.token;
		}
		public void SetToken(string value)
		{
			this.token = value;
		}
		public string GetNonce()
		{
			return this.nonce;
		}
		public void SetNonce(string value)
		{
			this.nonce = value;
		}
		public byte[] GetDigest()
		{
			return this.digest;
		}
		/// <summary>
		/// Unlike the other setters, this one stores the value returned by StringUtil2.n rather
		/// than the array passed in.
		/// </summary>
		public void SetDigest(byte[] value)
		{
			this.digest = StringUtil2.n(value);
		}
		public string GetHost()
		{
			return this.host;
		}
		public void SetHost(string value)
		{
			this.host = value;
		}
		public string GetRealm()
		{
			return this.realm;
		}
		public void SetRealm(string value)
		{
			this.realm = value;
		}
		/// <summary>
		/// Returns the list this object holds, not a copy, so changes made through the returned
		/// list affect this object.
		/// </summary>
		public ObjectList3 GetCredentials()
		{
			return this.credentials;
		}
		/// <summary>
		/// Replaces the list object itself, so a list returned earlier by GetCredentials is no
		/// longer the one held.
		/// </summary>
		public void SetCredentials(ObjectList3 value)
		{
			this.credentials = value;
		}
		public string GetNickname()
		{
			return this.nickname;
		}
		public void SetNickname(string value)
		{
			this.nickname = value;
		}
		public string GetResource()
		{
			return this.resource;
		}
		public void SetResource(string value)
		{
			this.resource = value;
		}
		public string GetDomainName()
		{
			return this.domainName;
		}
		public void SetDomainName(string value)
		{
			this.domainName = value;
		}
		public void SetTimeout(int value)
		{
			this.timeout = value;
		}
		public string GetAuthority()
		{
			return this.authority;
		}
		public void SetAuthority(string value)
		{
			this.authority = value;
		}
		public string GetLanguage()
		{
			return this.language;
		}
		public void SetLanguage(string value)
		{
			this.language = value;
		}
		public string GetEncoding()
		{
			return this.encoding;
		}
		public void SetEncoding(string value)
		{
			this.encoding = value;
		}
		public string GetAlgorithm()
		{
			return this.algorithm;
		}
		public void SetAlgorithm(string value)
		{
			this.algorithm = value;
		}
		public string GetSecret()
		{
			return this.secret;
		}
		public void SetSecret(string value)
		{
			this.secret = value;
		}
		public string GetScope()
		{
			return this.scope;
		}
		public void SetScope(string value)
		{
			this.scope = value;
		}
		public string GetSignature()
		{
			return this.signature;
		}
		public void SetSignature(string value)
		{
			this.signature = value;
		}
		public void SetPin(string value)
		{
			this.pin = value;
		}
		public bool GetIsEnabled()
		{
			return this.isEnabled;
		}
		public void SetIsEnabled(bool value)
		{
			this.isEnabled = value;
		}
	}
}
