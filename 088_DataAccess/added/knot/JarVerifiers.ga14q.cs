namespace DataAccess
{
	/// <summary>
	/// The PKCS #7 signature of a JAR (its .RSA or .DSA block) over BouncyCastle's CMS (s5h8ulpi_DataAccess's GetSignerInfo
	/// and VerifySignatureFile; ported from 087's Joo, added/knot/JarToolkit.cs, which 087's JarProfile calls at the same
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

	/// <summary>
	/// The digest component (s5h8ulpi_DataAccess.CheckDigest, ProviderHelpers.ComputeHash, SslComponentAccessor's config):
	/// ported from 087's JoC (added/knot/JarToolkit.cs, at the same place of 087's JarProfile) and 090's HmacSigner
	/// (added/http5/CryptoComponents.cs, at the same place of 090's ProviderUtilities.ComputeHash): Pe the algorithm by code
	/// (0 SHA-1, 2 SHA-256, the codes of 087's HashComputer), Pu by name (MD5, SHA1, SHA256, SHA384, SHA512, SHA3_256,
	/// SHA3_384, SHA3_512), U/Pc the input, PW whether the result is Base64 text (false at its callers), f the computing,
	/// S the result, PL a config setting "Name=value" kept (090's ComponentSettings.AddOption).
	/// </summary>
	internal sealed class MessageDigest
	{
		private string algorithm = "SHA1";
		private byte[] input = new byte[0];
		private bool encode;
		private byte[] output;
		private readonly System.Collections.Generic.Dictionary<string, string> options = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

		public void Pe(int code)
		{
			if (code != 0 && code != 2)
			{
				throw new System.Security.Cryptography.CryptographicException("The hash algorithm code " + code + " is not supported.");
			}
			this.algorithm = code == 2 ? "SHA256" : "SHA1";
		}

		public void Pu(string name)
		{
			this.algorithm = name ?? "SHA1";
		}

		public void U(byte[] data, int offset, int length)
		{
			this.input = new byte[length];
			System.Buffer.BlockCopy(data, offset, this.input, 0, length);
		}

		public void Pc(byte[] data)
		{
			this.input = data ?? new byte[0];
		}

		public void PW(bool value)
		{
			this.encode = value;
		}

		public void f()
		{
			this.output = Hash(this.algorithm.Replace("-", "").Replace("_", "").ToUpperInvariant(), this.input);
			if (this.encode)
			{
				this.output = System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(this.output));
			}
		}

		public byte[] S()
		{
			return this.output;
		}

		/// <summary>A setting "Name=value" kept; a name alone is read back (its value, empty when not set).</summary>
		public string PL(string setting)
		{
			string text = setting ?? "";
			int eq = text.IndexOf('=');
			if (eq < 0)
			{
				string value;
				return this.options.TryGetValue(text.Trim(), out value) ? value : "";
			}
			this.options[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
			return "";
		}

		private static byte[] Hash(string name, byte[] data)
		{
			switch (name)
			{
				case "MD5": return System.Security.Cryptography.MD5.HashData(data);
				case "SHA1": return System.Security.Cryptography.SHA1.HashData(data);
				case "SHA256": return System.Security.Cryptography.SHA256.HashData(data);
				case "SHA384": return System.Security.Cryptography.SHA384.HashData(data);
				case "SHA512": return System.Security.Cryptography.SHA512.HashData(data);
				case "SHA3256": return System.Security.Cryptography.SHA3_256.HashData(data);
				case "SHA3384": return System.Security.Cryptography.SHA3_384.HashData(data);
				case "SHA3512": return System.Security.Cryptography.SHA3_512.HashData(data);
				default: throw new System.Security.Cryptography.CryptographicException("The hash algorithm " + name + " is not supported.");
			}
		}
	}
}
