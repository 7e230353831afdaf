using System.IO;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	// The encrypting, decrypting and verifying side of CmsMessage as OftpSession (readable names) and OftpSession2 (short
	// names, the same calls at the same places) use it for the OFTP 2 authentication challenge, the file's CMS layers and the
	// signed EERP/NERP: data, stream or file in and out, over BouncyCastle's CMS, as the signing side (CmsMessage.Sign.cs).
	// OftpSession2's i("3DES") and bP(hash name) stand where OftpSession calls SetEncryptionAlgorithm and
	// SetSignatureHashAlgorithm, so i and bP are these.
	internal partial class CmsMessage
	{
		private readonly ObjectList3 recipientCertificates = new ObjectList3();
		private readonly ObjectList3 signerCertificates = new ObjectList3();
		private CertificateHandle secondaryCertificate;
		private string encryptionAlgorithm = "3DES";
		private string signatureHashAlgorithm = "";
		private bool includeChain;
		private DataStream inputStream;
		private DataStream outputStream;
		private string inputFile = "";
		private string outputFile = "";

		// OftpSession: the certificates to encrypt for (OftpSession2: q())
		public ObjectList3 GetRecipientCertificates() { return recipientCertificates; }
		public ObjectList3 q() { return GetRecipientCertificates(); }

		// OftpSession: the certificates a signature is checked with when the signed data holds none (OftpSession2: b())
		public ObjectList3 GetSignerCertificates() { return signerCertificates; }
		public ObjectList3 b() { return GetSignerCertificates(); }

		// OftpSession: one signer certificate (OftpSession2: x)
		public void SetSignerCertificate(CertificateHandle value) { signerCertificates.Clear(); if (value != null) signerCertificates.Add(value); }
		public void x(CertificateHandle value) { SetSignerCertificate(value); }

		// OftpSession: the certificate whose private key decrypts, when it is not SetCertificate's own (OftpSession2: o)
		public void SetSecondaryCertificate(CertificateHandle value) { secondaryCertificate = value; }
		public void o(CertificateHandle value) { SetSecondaryCertificate(value); }

		// OftpSession: "3DES" or "AESCBC256" (OFTP 2's cipher suites 1 and 2); also AESCBC128, AESCBC192 (OftpSession2: i)
		public void SetEncryptionAlgorithm(string value) { encryptionAlgorithm = value ?? ""; }
		public void i(string value) { SetEncryptionAlgorithm(value); }

		// OftpSession: the signature's hash, "SHA1", "SHA256" or "SHA512" ("" is SHA-256) (OftpSession2: bP)
		public void SetSignatureHashAlgorithm(string value) { signatureHashAlgorithm = value ?? ""; }
		public void bP(string value) { SetSignatureHashAlgorithm(value); }

		// OftpSession: the signer's chain in the signed data (off; only the signer's certificate, as SetIncludeCertificate)
		public void SetIncludeChain(bool value) { includeChain = value; }
		public void M(bool value) { SetIncludeChain(value); }

		// OftpSession: the input and output as streams (OftpSession2: f, V) or files (bq, bN); else SetInputData/GetOutputData
		public void SetInputStream(DataStream value) { inputStream = value; }
		public void f(DataStream value) { SetInputStream(value); }
		public void SetOutputStream(DataStream value) { outputStream = value; }
		public void V(DataStream value) { SetOutputStream(value); }
		public void SetInputFile(string value) { inputFile = value ?? ""; }
		public void bq(string value) { SetInputFile(value); }
		public void SetOutputFile(string value) { outputFile = value ?? ""; }
		public void bN(string value) { SetOutputFile(value); }

		// OftpSession2's names of the signing side's members
		public void bV(bool value) { SetDetachedSignature(value); }
		public string Qj(string setting) { return Config(setting); }
		public void by(byte[] data) { SetInputData(data); }
		public void C(CertificateHandle value) { SetCertificate(value); }
		public void Y() { Sign(); }
		public byte[] YN() { return GetOutputData(); }

		// OftpSession: the input as CMS EnvelopedData for the recipients (OftpSession2: a())
		public void Encrypt()
		{
			if (recipientCertificates.Count == 0)
			{
				throw new EdiException(301, "No recipient certificate specified.");
			}
			CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
			for (int k = 0; k < recipientCertificates.Count; k++)
			{
				generator.AddKeyTransRecipient(ToBcCertificate((CertificateHandle)recipientCertificates[k]));
			}
			string oid;
			switch (encryptionAlgorithm.ToUpperInvariant())
			{
				case "3DES": oid = CmsEnvelopedGenerator.DesEde3Cbc; break;
				case "AESCBC128": oid = CmsEnvelopedGenerator.Aes128Cbc; break;
				case "AESCBC192": oid = CmsEnvelopedGenerator.Aes192Cbc; break;
				case "AESCBC256": oid = CmsEnvelopedGenerator.Aes256Cbc; break;
				default: throw new EdiException(202, "Unknown encryption algorithm \"" + encryptionAlgorithm + "\".");
			}
			byte[] data = inputData;
			LoadInput(ref data);
			outputData = generator.Generate(new CmsProcessableByteArray(data), oid).GetEncoded();
			StoreOutput(outputData);
		}
		public void a() { Encrypt(); }

		// OftpSession: the input's EnvelopedData decrypted with the private key of the secondary certificate, or of
		// SetCertificate's (whose issuer and serial number pick the recipient when it is listed) (OftpSession2: S())
		public void Decrypt()
		{
			CertificateHandle keyHolder = secondaryCertificate ?? signingCertificate;
			if (keyHolder == null)
			{
				throw new EdiException(301, "No decryption certificate specified.");
			}
			byte[] data = inputData;
			LoadInput(ref data);
			RecipientInformationStore recipients = new CmsEnvelopedData(data).GetRecipientInfos();
			RecipientInformation recipient = null;
			if (signingCertificate != null)
			{
				X509Certificate own = ToBcCertificate(signingCertificate);
				RecipientID id = new RecipientID();
				id.Issuer = own.IssuerDN;
				id.SerialNumber = own.SerialNumber;
				recipient = recipients.GetFirstRecipient(id);
			}
			if (recipient == null)
			{
				foreach (RecipientInformation candidate in recipients.GetRecipients())
				{
					recipient = candidate;
					break;
				}
			}
			if (recipient == null)
			{
				throw new EdiException(301, "The message has no recipient.");
			}
			outputData = recipient.GetContent(ToPrivateKey(keyHolder));
			StoreOutput(outputData);
		}
		public void S() { Decrypt(); }

		// OftpSession: the input's SignedData checked, each signer with a certificate of the message or of the signer
		// certificates; the signed content is the output (OftpSession2: D())
		public void VerifySignature()
		{
			byte[] data = inputData;
			LoadInput(ref data);
			CmsSignedData signed = new CmsSignedData(data);
			var carried = signed.GetCertificates();
			int count = 0;
			foreach (SignerInformation signer in signed.GetSignerInfos().GetSigners())
			{
				X509Certificate certificate = null;
				foreach (X509Certificate candidate in carried.EnumerateMatches(signer.SignerID))
				{
					certificate = candidate;
					break;
				}
				for (int k = 0; certificate == null && k < signerCertificates.Count; k++)
				{
					X509Certificate candidate = ToBcCertificate((CertificateHandle)signerCertificates[k]);
					if (signer.SignerID.Match(candidate))
					{
						certificate = candidate;
					}
				}
				if (certificate == null)
				{
					throw new EdiException(301, "No certificate to verify the signature with.");
				}
				if (!signer.Verify(certificate))
				{
					throw new EdiException(301, "The signature does not match the content.");
				}
				count++;
			}
			if (count == 0)
			{
				throw new EdiException(301, "The message has no signer.");
			}
			MemoryStream content = new MemoryStream();
			if (signed.SignedContent != null)
			{
				signed.SignedContent.Write(content);
			}
			outputData = content.ToArray();
			StoreOutput(outputData);
		}
		public void D() { VerifySignature(); }

		partial void SelectDigest(ref string digestOid)
		{
			switch (signatureHashAlgorithm.ToUpperInvariant().Replace("-", ""))
			{
				case "SHA1": digestOid = CmsSignedGenerator.DigestSha1; break;
				case "SHA512": digestOid = CmsSignedGenerator.DigestSha512; break;
			}
		}

		// the input stream or file when set, read whole
		partial void LoadInput(ref byte[] data)
		{
			if (inputStream != null)
			{
				data = inputStream.ReadToEndBytes();
			}
			else if (inputFile.Length > 0)
			{
				data = File.ReadAllBytes(inputFile);
			}
		}

		// the output also to the output stream or file when set
		partial void StoreOutput(byte[] data)
		{
			if (outputStream != null)
			{
				outputStream.Write(data, 0, data.Length);
			}
			else if (outputFile.Length > 0)
			{
				File.WriteAllBytes(outputFile, data);
			}
		}

		private static X509Certificate ToBcCertificate(CertificateHandle handle)
		{
			return new X509CertificateParser().ReadCertificate(handle.GetRawCertificate());
		}

		// the certificate's private key read from its PEM export, null when it holds none (each caller throws its own error)
		internal static AsymmetricKeyParameter PemPrivateKey(CertificateHandle handle)
		{
			object pem = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(handle.ExportPrivateKeyPem())).ReadObject();
			return pem is AsymmetricCipherKeyPair pair ? pair.Private : pem as AsymmetricKeyParameter;
		}

		private static AsymmetricKeyParameter ToPrivateKey(CertificateHandle handle)
		{
			AsymmetricKeyParameter key = PemPrivateKey(handle);
			if (key == null)
			{
				throw new EdiException(301, "The certificate has no private key.");
			}
			return key;
		}
	}
}
