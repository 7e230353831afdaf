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
		// an AuthEnvelopedData (RFC 5083) with one key-transport recipient by key id and AES-128-GCM content, DER
		private static byte[] AuthEnvelope(RSA rsa, byte[] content, out byte[] contentKey)
		{
			contentKey = RandomNumberGenerator.GetBytes(16);
			byte[] nonce = RandomNumberGenerator.GetBytes(12);
			byte[] cipherText = new byte[content.Length];
			byte[] tag = new byte[16];
			using (AesGcm gcm = new AesGcm(contentKey, 16))
			{
				gcm.Encrypt(nonce, content, cipherText, tag);
			}
			Formats.Asn1.AsnWriter w = new Formats.Asn1.AsnWriter(Formats.Asn1.AsnEncodingRules.DER);
			using (w.PushSequence())
			{
				w.WriteObjectIdentifier("1.2.840.113549.1.9.16.1.23");
				using (w.PushSequence(new Formats.Asn1.Asn1Tag(Formats.Asn1.TagClass.ContextSpecific, 0, true)))
				using (w.PushSequence())
				{
					w.WriteInteger(0);
					using (w.PushSetOf())
					using (w.PushSequence())
					{
						w.WriteInteger(2);
						w.WriteOctetString(new byte[] { 1, 2, 3 }, new Formats.Asn1.Asn1Tag(Formats.Asn1.TagClass.ContextSpecific, 0));
						using (w.PushSequence())
						{
							w.WriteObjectIdentifier("1.2.840.113549.1.1.1");
							w.WriteNull();
						}
						w.WriteOctetString(rsa.Encrypt(contentKey, RSAEncryptionPadding.Pkcs1));
					}
					using (w.PushSequence())
					{
						w.WriteObjectIdentifier("1.2.840.113549.1.7.1");
						using (w.PushSequence())
						{
							w.WriteObjectIdentifier("2.16.840.1.101.3.4.1.6");
							using (w.PushSequence())
							{
								w.WriteOctetString(nonce);
								w.WriteInteger(16);
							}
						}
						w.WriteOctetString(cipherText, new Formats.Asn1.Asn1Tag(Formats.Asn1.TagClass.ContextSpecific, 0));
					}
					w.WriteOctetString(tag);
				}
			}
			return w.Encode();
		}

		[Fact]
		public void AnAuthEnvelopedDataDecryptsWithTheRecipientKeyAndTheGcmTag()
		{
			byte[] content = Text.Encoding.ASCII.GetBytes("authenticated enveloped content");
			using RSA rsa = RSA.Create(2048);
			byte[] der = AuthEnvelope(rsa, content, out byte[] contentKey);
			Collector sink = new Collector();

			CertBundleBuilder builder = ReadInPieces(der, sink, 50);

			AuthenticatedEnvelope envelope = Assert.IsType<AuthenticatedEnvelope>(builder.T.A);
			Assert.True(envelope.Complete);
			Assert.Equal("2.16.840.1.101.3.4.1.6", envelope.B.q.B.Y);
			RecipientInfoStructure recipient = (RecipientInfoStructure)envelope.r.rr(0);
			Assert.Equal(new byte[] { 1, 2, 3 }, recipient.R.Y);
			byte[] key = CryptoFactory.i(rsa.ExportParameters(true), recipient.F.Y, false, null, null, null);
			Assert.Equal(contentKey, key);
			byte[] nonce = ((EncryptionParams)envelope.B.q.f).salt.Y;
			AesGcmTransformer cipher = (AesGcmTransformer)CryptoFactory.a("aes-gcm");
			GcmDecryptTransform decryptor = cipher.Xr(key, nonce, null, null);
			decryptor.Xv(nonce, new byte[0], envelope.n.Y, envelope.n.Y.Length * 8);
			Assert.Equal(content, decryptor.TransformFinalBlock(sink.Bytes.ToArray(), 0, (int)sink.Bytes.Length));
			decryptor.Xv(nonce, new byte[0], new byte[envelope.n.Y.Length], envelope.n.Y.Length * 8);
			Assert.ThrowsAny<Exception>(() => decryptor.TransformFinalBlock(sink.Bytes.ToArray(), 0, (int)sink.Bytes.Length));
		}
	}
}
