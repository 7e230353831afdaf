using System.Security.Cryptography;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The managed DSA provider: a key made, a hash signed and verified, and a key imported again.</summary>
	public class DsaProviderTests
	{
		[Fact]
		public void ASignedHashVerifiesAndAChangedOneDoesNot()
		{
			ManagedDsaProvider provider = new ManagedDsaProvider();
			DSAParameters key = provider.GenerateKey(2048);
			byte[] hash = SHA256.HashData(new byte[] { 1, 2, 3 });

			byte[] signature = provider.SignHash(hash, "SHA256", 0);

			Assert.True(provider.VerifyHash(hash, signature, "SHA256"));
			hash[0] ^= 1;
			Assert.False(provider.VerifyHash(hash, signature, "SHA256"));

			ManagedDsaProvider other = new ManagedDsaProvider();
			other.ImportParameters(key);
			hash[0] ^= 1;
			Assert.True(other.VerifyHash(hash, signature, "SHA256"));
		}
	}
}
