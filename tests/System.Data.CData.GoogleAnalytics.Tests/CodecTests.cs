using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's ASN.1 elements, Huffman code, checksum and pattern replacement.</summary>
	public class CodecTests
	{
		private static byte[] Encode(Asn1Element element)
		{
			Asn1Reader writer = new Asn1Reader();
			element.Encode(writer);
			return writer.pF().Y;
		}

		[Fact]
		public void Asn1IntegerAndOidDecodeWhatTheyEncode()
		{
			Asn1Integer number = new Asn1Integer();
			number.IntegerValue = -129;
			byte[] encoded = Encode(number);
			Assert.Equal(new byte[] { 2, 2, 0xFF, 0x7F }, encoded);
			Asn1Integer read = new Asn1Integer();
			read.Decode(encoded);
			Assert.Equal(-129, read.IntegerValue);

			Asn1ObjectIdentifier oid = new Asn1ObjectIdentifier();
			oid.OidValue = "1.2.840.113549.1.9.22.1";
			Asn1ObjectIdentifier readOid = new Asn1ObjectIdentifier();
			readOid.Decode(Encode(oid));
			Assert.Equal("1.2.840.113549.1.9.22.1", readOid.OidValue);
		}

		[Fact]
		public void Asn1DecodeRejectsAWrongTagAMalformedNullAndShortData()
		{
			Asn1Integer number = new Asn1Integer();
			EdiException wrongTag = Assert.Throws<EdiException>(() => number.Decode(new byte[] { 4, 1, 5 }));
			Assert.Equal(222, wrongTag.n());

			EdiException badNull = Assert.Throws<EdiException>(() => new Asn1Null().Decode(new byte[] { 5, 1, 0 }));
			Assert.Equal(446, badNull.n());

			EdiException shortData = Assert.Throws<EdiException>(() => new Asn1Integer().Decode(new byte[] { 2, 2, 1 }));
			Assert.Equal(447, shortData.n());
		}

		[Fact]
		public void HuffmanCodeOfAHeaderValueDecodesBack()
		{
			byte[] code = Huffman.Encode("www.example.com");
			Assert.Equal("f1e3c2e5f23a6ba0ab90f4ff", Convert.ToHexString(code).ToLowerInvariant());
			Assert.Equal("www.example.com", Huffman.Decode(code));
		}

		[Fact]
		public void Adler32OfOneByte()
		{
			Adler32Checksum checksum = new Adler32Checksum();
			checksum.Update(new byte[] { 0x61 }, 0, 1);
			Assert.Equal(0x00620062L, checksum.GetValue());
			Assert.Equal(new byte[] { 0, 0x62, 0, 0x62 }, checksum.GetBytes());
		}

		[Fact]
		public void PatternReplacementKeepsATextWithoutMatch()
		{
			Assert.Equal("a-b-c", PatternMatcher.ReplaceMatches("a1b22c", "[0-9]+", "-"));
			Assert.Equal("abc", PatternMatcher.ReplaceMatches("abc", "[0-9]+", "-"));
			Assert.Equal("2026-12", PatternMatcher.ReplaceMatches("12/2026", "([0-9]+)/([0-9]+)", "$2-$1"));
		}
	}
}
