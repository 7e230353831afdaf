namespace DataAccess
{
	internal static partial class CertificateHelper
	{
		// PfxCertificateStore.BuildStore (no twin; the call settles it): a new RSA key of rsaKeySize bits and a self-signed
		// certificate for the subject, valid for validityDays days from now, as a PKCS#12 store under the password. The
		// other arguments have no settled meaning (their types name unrelated classes) and are not applied; a GOST key is refused.
		public static byte[] l(string subject, int rsaKeySize, string password, int validityDays, int flags, CertificateHandle usages,
			ClientInfo altNames, ObjectList3 extensions, int signatureScheme, string gostParamSet, string gostKeyAlgorithm)
		{
			if (!string.IsNullOrEmpty(gostKeyAlgorithm))
			{
				throw new EdiException(702, "GOST keys are not supported.");
			}
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create(rsaKeySize > 0 ? rsaKeySize : 2048))
			{
				var request = new System.Security.Cryptography.X509Certificates.CertificateRequest(subject, rsa,
					System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
				System.DateTimeOffset now = System.DateTimeOffset.UtcNow;
				using (var certificate = request.CreateSelfSigned(now, now.AddDays(validityDays)))
				{
					return certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12, password);
				}
			}
		}
	}
}
