using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The identifier of the triple-DES CBC cipher name.</summary>
	public class TripleDesOidTests
	{
		[Fact]
		public void TripleDesCbcMapsToTheDesEde3CbcIdentifier()
		{
			Assert.Equal("1.2.840.113549.3.7", AlgorithmOidMap.ToOid("3DESCBC"));
		}
	}
}
