using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>OAuth settings stored with the AES256 encryption (EncryptionProvider in ParserFCe.cs) are read back.</summary>
	public class Aes256TokenEncryptionTests
	{
		[Fact]
		public void SettingsStoredWithAes256AreReadBack()
		{
			string stored = "encrypted:AES256:" + EncryptionProvider.Create("AES256", "my passphrase").Encrypt("OAuthAccessToken=abcdefghijklm\r\n");

			KeyValueMap<string, string> values = OAuthTokenManager.DecryptSettings(stored, "my passphrase", new string[1]);

			Assert.Equal("abcdefghijklm", values.J("OAuthAccessToken"));
		}
	}
}
