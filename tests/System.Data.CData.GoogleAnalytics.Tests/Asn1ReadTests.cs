using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The DER structures that the driver writes and reads back: OCSP certificate ids and LDAP filters.</summary>
	public class Asn1ReadTests
	{
		[Fact]
		public void ACertificateIdReadsBackEqualToTheOneWritten()
		{
			AlgorithmIdentifier sha1 = new AlgorithmIdentifier();
			sha1.algorithmOid.Y = "1.3.14.3.2.26";
			CertificateId id = new CertificateId(sha1, new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, new byte[] { 0x01, 0x00 });

			CertificateId read = CertificateId.Decode(id.Encode());

			Assert.Equal(id, read);
			Assert.Equal("1.3.14.3.2.26", read.algorithmId.algorithmOid.Y);
			Assert.NotEqual(id, new CertificateId(sha1, new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, new byte[] { 0x02 }));
		}

		[Fact]
		public void AnLdapFilterIsEncodedWithItsChoiceTags()
		{
			byte[] encoded = new FilterParser(Text.Encoding.ASCII.GetBytes("(&(cn=ab*)(!(x=1)))"), 0).GetRoot().pr();

			Asn1Reader and = new Asn1Reader(encoded);
			and.pO();
			Assert.Equal(0xA0, and.E());
			Assert.Equal(2, and.ph());
			Assert.Equal(0xA4, and.Gj(0).E());
			Assert.Equal("cn", Text.Encoding.ASCII.GetString(and.Gj(0).h(0)));
			Assert.Equal(0xA2, and.Gj(1).E());
			Assert.Equal(0xA3, and.Gj(1).Gj(0).E());
		}

		[Fact]
		public void AFilterWithoutParenthesesIsAnError()
		{
			Assert.Throws<EdiException>(() => new FilterParser(Text.Encoding.ASCII.GetBytes("cn=a"), 0).GetRoot());
		}
	}
}
