using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DataAccess;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>An S/MIME EnvelopedData read by CertBundleBuilder in pieces, as the CMS decryptors feed it.</summary>
	public class CmsEnvelopedDataTests
	{
		private sealed class Collector : ContentSink
		{
			public readonly IO.MemoryStream Bytes = new IO.MemoryStream();

			public void Write(byte[] data, int offset, int length) { Bytes.Write(data, offset, length); }
		}

		private static (byte[] der, byte[] serial) Envelope(bool bySubjectKeyId, byte[] content)
		{
			using RSA rsa = RSA.Create(2048);
			CertificateRequest request = new CertificateRequest("CN=Recipient, O=Test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
			Org.BouncyCastle.X509.X509Certificate recipient = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.RawData);
			CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
			if (bySubjectKeyId)
			{
				generator.AddKeyTransRecipient(recipient.GetPublicKey(), new byte[] { 9, 8, 7 });
			}
			else
			{
				generator.AddKeyTransRecipient(recipient);
			}
			byte[] der = generator.Generate(new CmsProcessableByteArray(content), CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
			return (der, recipient.SerialNumber.ToByteArrayUnsigned());
		}

		private static CertBundleBuilder ReadInPieces(byte[] der, ContentSink sink, int pieceSize)
		{
			CertBundleBuilder builder = sink == null ? new CertBundleBuilder() : new CertBundleBuilder(sink);
			byte[] pending = new byte[0];
			for (int at = 0; at < der.Length; at += pieceSize)
			{
				int count = Math.Min(pieceSize, der.Length - at);
				byte[] all = new byte[pending.Length + count];
				Array.Copy(pending, all, pending.Length);
				Array.Copy(der, at, all, pending.Length, count);
				int used = builder.DecodeFrom(all, 0);
				pending = all[used..];
			}
			return builder;
		}

		[Fact]
		public void TheRecipientByIssuerAndSerialAndTheCipherAreRead()
		{
			(byte[] der, byte[] serial) = Envelope(false, Text.Encoding.ASCII.GetBytes("hello enveloped world"));

			CertBundleBuilder builder = ReadInPieces(der, null, 7);

			EnvelopedDataStructure envelope = Assert.IsType<EnvelopedDataStructure>(builder.T.A);
			Assert.True(envelope.r.Complete);
			Assert.Equal(1, envelope.r.U());
			RecipientInfoStructure recipient = (RecipientInfoStructure)envelope.r.rr(0);
			Assert.Equal(0, recipient.E.f);
			Assert.Empty(recipient.R.Y);
			Assert.Equal(serial, new Numerics.BigInteger(recipient.G.c.Content, true, true).ToByteArray(true, true));
			Assert.Equal(2, recipient.G.J.a.Children.Count);
			Assert.Equal("1.2.840.113549.1.1.1", recipient.w.B.Y);
			Assert.Equal(256, recipient.F.Y.Length);
			Assert.Equal("1.2.840.113549.1.7.1", envelope.B.o.Y);
			Assert.Equal("2.16.840.1.101.3.4.1.2", envelope.B.q.B.Y);
			Assert.Equal(16, envelope.B.q.f.Content.Length);
		}

		[Fact]
		public void TheRecipientByKeyIdIsReadAndTheCipherTextGoesToTheSink()
		{
			byte[] content = new byte[5000];
			new Random(3).NextBytes(content);
			(byte[] der, _) = Envelope(true, content);
			Collector sink = new Collector();

			CertBundleBuilder builder = ReadInPieces(der, sink, 100);

			EnvelopedDataStructure envelope = Assert.IsType<EnvelopedDataStructure>(builder.T.A);
			RecipientInfoStructure recipient = (RecipientInfoStructure)envelope.r.rr(0);
			Assert.Equal(2, recipient.E.f);
			Assert.Equal(new byte[] { 9, 8, 7 }, recipient.R.Y);
			Assert.True(envelope.Complete);
			// the AES-128-CBC cipher text of 5000 bytes, padded to whole blocks
			Assert.Equal(5008, sink.Bytes.Length);
		}
	}
}
