using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;

namespace DataAccess
{
	// The signing side of CmsMessage as EnvelopeRecord signs an OFTP 2 EERP/NERP with it, like its twin 089's CmsEnvelope (the
	// same calls: SetIncludeCertificate, Config, SetCertificate, SetInputData, SetDetachedSignature, Sign, GetOutputData), over
	// BouncyCastle's CMS generator (EvdeFen.Sql's reference) where 089 uses .NET's SignedCms
	internal partial class CmsMessage
	{
		private bool includeCertificate = true;
		private bool includeHeaders = true;
		private bool includeInternalHeaders = true;
		private bool detachedSignature = true;
		private CertificateHandle signingCertificate;
		private byte[] inputData = EmptyBytes.hmj;
		private byte[] outputData = EmptyBytes.hmj;

		// 089's CmsEnvelope.Sh: the signer's certificate in the signed data
		public void SetIncludeCertificate(bool value) { includeCertificate = value; }

		// 089's CmsEnvelope.FL: "IncludeHeaders=false" and "IncludeInternalHeaders=false", the bare signed data without MIME headers
		public string Config(string setting)
		{
			SettingRequest option = new SettingRequest(setting);
			if (option.a("ParseInternalHeaders"))
			{
				// OftpSession's decryptions and verifications: the bare content without MIME headers, the only form read
				if (option.S())
				{
					return false.ToString();
				}
				if (option.b())
				{
					throw new EdiException(202, "Only the bare content without MIME headers is read (ParseInternalHeaders=false).");
				}
				return "";
			}
			if (!option.a("IncludeHeaders") && !option.a("IncludeInternalHeaders"))
			{
				// the S/MIME settings kept by name (UseCryptoAPI, which AS2Receiver's MDN signer sets so) go where HandleProperty keeps them
				if (settings.ContainsKey(option.D()))
				{
					return HandleProperty(option);
				}
				throw new EdiException(202, "Unknown config property name \"" + setting + "\".");
			}
			bool internalHeaders = option.a("IncludeInternalHeaders");
			if (option.S())
			{
				return (internalHeaders ? includeInternalHeaders : includeHeaders).ToString();
			}
			if (internalHeaders)
			{
				includeInternalHeaders = option.b();
			}
			else
			{
				includeHeaders = option.b();
			}
			return "";
		}

		// 089's CmsEnvelope.g: the signing certificate, with its private key
		public void SetCertificate(CertificateHandle value) { signingCertificate = value; }

		// 089's CmsEnvelope.St
		public void SetInputData(byte[] data) { inputData = data ?? EmptyBytes.hmj; }

		// 089's CmsEnvelope.t: false keeps the data inside the signed data
		public void SetDetachedSignature(bool value) { detachedSignature = value; }

		// 089's CmsEnvelope.H: the data signed as CMS SignedData (DER), SHA-256 (or the hash OftpSession sets) with the certificate's private key
		public void Sign()
		{
			if (signingCertificate == null)
			{
				throw new EdiException(301, "No signing certificate specified.");
			}
			if (includeHeaders || includeInternalHeaders)
			{
				throw new EdiException(202, "Only the signed data without MIME headers is written (IncludeHeaders=false, IncludeInternalHeaders=false).");
			}
			Org.BouncyCastle.X509.X509Certificate certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(signingCertificate.GetRawCertificate());
			AsymmetricKeyParameter key = PemPrivateKey(signingCertificate);
			if (key == null)
			{
				throw new EdiException(301, "The signing certificate has no private key.");
			}
			CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
			string digest = CmsSignedGenerator.DigestSha256;
			SelectDigest(ref digest);
			generator.AddSigner(key, certificate, digest);
			if (includeCertificate)
			{
				generator.AddCertificates(Org.BouncyCastle.Utilities.Collections.CollectionUtilities.CreateStore(new[] { certificate }));
			}
			byte[] data = inputData;
			LoadInput(ref data);
			outputData = generator.Generate(new CmsProcessableByteArray(data), !detachedSignature).GetEncoded();
			StoreOutput(outputData);
		}

		// The stream and file forms and the hash algorithm, where OftpSession signs a file (CmsMessage.Oftp.cs)
		partial void SelectDigest(ref string digestOid);
		partial void LoadInput(ref byte[] data);
		partial void StoreOutput(byte[] data);

		// 089's CmsEnvelope.SL
		public byte[] GetOutputData() { return outputData; }
	}
}
