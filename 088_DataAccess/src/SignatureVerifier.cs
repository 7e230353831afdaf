namespace DataAccess
{
	/// <summary>
	/// The PKCS #7 signature of a JAR (its .RSA or .DSA block) over BouncyCastle's CMS (JarProfileReader.cs's GetSignerInfo
	/// and VerifySignatureFile; following 087's CertificateManager, src/SqlFunctions/JarToolkit.cs, which 087's JarProfile calls at the same
	/// places): f("SignerCertsThumbprint=" + the block in Base64) gives the thumbprints (SHA-1, hex) of the certificates the
	/// block carries, one a line; f("VerifyMessageSignature=" + the .SF file in Base64 + "," + the block in Base64) verifies
	/// the detached signature of that file and throws when it does not verify; U() then gives the signer's thumbprint.
	/// </summary>
	internal sealed class SignatureVerifier
	{
		private string result = "";

		public string f(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			string name = eq < 0 ? setting : setting.Substring(0, eq);
			string value = eq < 0 ? "" : setting.Substring(eq + 1);
			if (string.Equals(name, "SignerCertsThumbprint", System.StringComparison.OrdinalIgnoreCase))
			{
				Org.BouncyCastle.Cms.CmsSignedData signed = new Org.BouncyCastle.Cms.CmsSignedData(System.Convert.FromBase64String(value));
				System.Text.StringBuilder thumbprints = new System.Text.StringBuilder();
				foreach (Org.BouncyCastle.X509.X509Certificate certificate in signed.GetCertificates().EnumerateMatches(null))
				{
					if (thumbprints.Length > 0)
					{
						thumbprints.Append("\r\n");
					}
					thumbprints.Append(Thumbprint(certificate));
				}
				return thumbprints.ToString();
			}
			if (string.Equals(name, "VerifyMessageSignature", System.StringComparison.OrdinalIgnoreCase))
			{
				int comma = value.IndexOf(',');
				byte[] content = System.Convert.FromBase64String(value.Substring(0, comma));
				byte[] block = System.Convert.FromBase64String(value.Substring(comma + 1));
				this.result = Verify(content, block);
				return "";
			}
			throw new ProviderException("JarProfile", "Unknown config setting: " + name);
		}

		public string U()
		{
			return this.result;
		}

		private static string Verify(byte[] content, byte[] block)
		{
			try
			{
				Org.BouncyCastle.Cms.CmsSignedData signed = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(content), block);
				foreach (Org.BouncyCastle.Cms.SignerInformation signer in signed.GetSignerInfos().GetSigners())
				{
					foreach (Org.BouncyCastle.X509.X509Certificate certificate in signed.GetCertificates().EnumerateMatches(signer.SignerID))
					{
						if (signer.Verify(certificate))
						{
							return Thumbprint(certificate);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				throw new ProviderException("JarProfile", "Unable to verify signature: " + e.Message, e);
			}
			throw new ProviderException("JarProfile", "Unable to verify signature: no signer of the block verifies the content.");
		}

		private static string Thumbprint(Org.BouncyCastle.X509.X509Certificate certificate)
		{
			return System.Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(certificate.GetEncoded()));
		}
	}
}
