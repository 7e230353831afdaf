using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>AS2Receiver's signed MDN: CmsMessage signs it as multipart/signed (UseCryptoAPI set as the receiver sets it), and
	/// the sender's CmsStreamFilter verifies it.</summary>
	public class As2MdnSigningTests
	{
		[Fact]
		public void SignedMdnVerifiesWithTheSignerCertificate()
		{
			using RSA rsa = RSA.Create(2048);
			CertificateRequest request = new CertificateRequest("CN=receiver", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
			CertificateHandle handle = new CertificateHandle(99, certificate.Export(X509ContentType.Pkcs12, "pw"), "pw", "*");

			CmsMessage signer = new CmsMessage(null, new object());
			signer.Config("UseCryptoAPI=true");
			signer.SetCertificate(handle);
			signer.SetInputData(Encoding.ASCII.GetBytes("--R\r\nContent-Type: text/plain\r\n\r\nreceived\r\n--R--\r\n"));
			signer.SetInputHeaders("Content-Type: multipart/report; report-type=disposition-notification; boundary=\"R\"\r\n");
			signer.SetHashAlgorithm("SHA-256");
			signer.Sign();
			string headers = signer.GetOutputHeaders();
			byte[] body = signer.GetOutputData();
			Assert.StartsWith("Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=sha-256", headers);

			CmsStreamFilter verifier = new CmsStreamFilter(null, new object(), new DataStream(new MemoryStream()), true);
			ObjectList2 certificates = new ObjectList2();
			certificates.Add(new CertificateHandle(certificate.RawData));
			verifier.SetCertificates(certificates);
			verifier.Verify(headers, new DataStream(new MemoryStream(body)));
			Assert.NotNull(verifier.GetSignerCertificate());
			Assert.Contains("multipart/report", verifier.GetHeaders());

			byte[] tampered = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(body).Replace("received", "rejected"));
			CmsStreamFilter second = new CmsStreamFilter(null, new object(), null, true);
			Assert.Throws<ScpFileException>(() => second.Verify(headers, new DataStream(new MemoryStream(tampered))));
		}
	}
}
