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

namespace System.Data.CData.GoogleAnalytics.Tests
{
	using System.IO;
	using System.IO.Compression;
	using DataAccess;
	using Xunit;

	/// <summary>The driver's deflate and zlib writers.</summary>
	public class CompressionTests
	{
		private static readonly byte[] Text = System.Text.Encoding.ASCII.GetBytes("header: value\r\nheader: value\r\nheader: value\r\n");

		[Fact]
		public void DeflateCodecOutputInflatesBackAndItsSyncTrailerIsStripped()
		{
			DeflateCodec codec = new DeflateCodec();
			byte[] flushed = codec.Compress(Text, 0, Text.Length, false);
			Assert.Equal(new byte[] { 0, 0, 0xFF, 0xFF }, flushed[^4..]);
			byte[] stripped = DeflateCodec.RemoveTrailer(flushed);
			Assert.Equal(flushed.Length - 4, stripped.Length);
			Assert.Equal(flushed, DeflateCodec.AddTrailer(stripped));

			using MemoryStream inflated = new MemoryStream();
			using (DeflateStream inflater = new DeflateStream(new MemoryStream(flushed), CompressionMode.Decompress))
			{
				inflater.CopyTo(inflated);
			}
			Assert.Equal(Text, inflated.ToArray());
		}

		[Fact]
		public void ZlibCompressorPartsMakeOneZlibStream()
		{
			ZlibCompressor compressor = new ZlibCompressor();
			using MemoryStream whole = new MemoryStream();
			whole.Write(compressor.Compress(Text));
			byte[] flushed = compressor.Flush();
			Assert.Equal(new byte[] { 0, 0, 0xFF, 0xFF }, flushed[^4..]);
			whole.Write(flushed);
			whole.Write(compressor.CompressRange(Text, 0, 10));
			whole.Write(compressor.Finish());

			using MemoryStream inflated = new MemoryStream();
			using (ZLibStream inflater = new ZLibStream(new MemoryStream(whole.ToArray()), CompressionMode.Decompress))
			{
				inflater.CopyTo(inflated);
			}
			byte[] expected = new byte[Text.Length + 10];
			Array.Copy(Text, expected, Text.Length);
			Array.Copy(Text, 0, expected, Text.Length, 10);
			Assert.Equal(expected, inflated.ToArray());
		}

		[Fact]
		public void ZlibStreamHasItsHeaderAndAdlerTrailerAndInflatesBack()
		{
			MemoryOutputStream output = new MemoryOutputStream();
			ZlibOutputStream zlib = new ZlibOutputStream(output);
			zlib.Write(Text, 0, Text.Length);
			zlib.uZ();
			byte[] written = output.ToArray();

			Assert.Equal(new byte[] { 0x78, 0x9C }, written[..2]);
			Adler32Checksum checksum = new Adler32Checksum();
			checksum.Update(Text, 0, Text.Length);
			Assert.Equal(checksum.GetBytes(), written[^4..]);

			using MemoryStream inflated = new MemoryStream();
			using (ZLibStream inflater = new ZLibStream(new MemoryStream(written), CompressionMode.Decompress))
			{
				inflater.CopyTo(inflated);
			}
			Assert.Equal(Text, inflated.ToArray());
		}
	}
}

namespace System.Data.CData.GoogleAnalytics.Tests
{
	using DataAccess;
	using Xunit;

	/// <summary>Algorithm identifiers and their parameters.</summary>
	public class AlgorithmIdentifierTests
	{
		[Fact]
		public void PssIdentifierDecodesItsParametersAndLeavesDefaultsOut()
		{
			AlgorithmIdentifier pss = new AlgorithmIdentifier();
			pss.algorithmOid.OidValue = "1.2.840.113549.1.1.10";
			RsaPssParameters parameters = new RsaPssParameters();
			parameters.hashAlgorithm.algorithmOid.OidValue = "2.16.840.1.101.3.4.2.1";
			parameters.hashAlgorithm.parameterValue.SetEnabled(false);
			parameters.saltLength = 32;
			pss.parameterValue = parameters;

			AlgorithmIdentifier read = new AlgorithmIdentifier();
			read.Decode(pss.GetEncoded());

			RsaPssParameters readParameters = Assert.IsType<RsaPssParameters>(read.parameterValue);
			Assert.Equal("2.16.840.1.101.3.4.2.1", readParameters.hashAlgorithm.algorithmOid.OidValue);
			Assert.Equal(32, readParameters.saltLength);
			Assert.Equal(1, readParameters.trailerField);
			Assert.Equal("1.3.14.3.2.26", readParameters.maskGenAlgorithm.Y.algorithmOid.OidValue);
		}
	}
}
