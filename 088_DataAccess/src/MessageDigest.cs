using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The digest component of ProviderHelpers.ComputeHash and the JAR profile's CheckDigest, held by no part, following
	/// 090's twin HmacSigner (the same steps of ProviderUtilities.ComputeHash) over .NET's hashes: Pu the algorithm by
	/// name (MD5, SHA1, SHA256, SHA384, SHA512, SHA3_256, SHA3_384, SHA3_512), Pe by code (0 SHA1 and 2 SHA-256, the two
	/// codes CheckDigest gives for those names), Pc/U the input, PW whether the result is base64 text (false at every
	/// caller), f the computing and S its result.
	/// </summary>
	internal sealed class MessageDigest
	{
		private string algorithm = "SHA1";
		private byte[] input = new byte[0];
		private byte[] output;
		private bool encode;

		public void Pu(string name) { algorithm = name ?? "SHA1"; }

		public void Pe(int code)
		{
			if (code != 0 && code != 2)
			{
				throw new CryptographicException("The hash algorithm code " + code + " is not supported.");
			}
			algorithm = code == 0 ? "SHA1" : "SHA256";
		}

		public void Pc(byte[] data) { input = data ?? new byte[0]; }

		public void U(byte[] data, int offset, int count) { input = ByteBuffer.Copy(data, offset, count); }

		public void PW(bool value) { encode = value; }

		public byte[] S() { return output; }

		public void f()
		{
			switch (algorithm.Replace("-", "").Replace("_", "").ToUpperInvariant())
			{
				case "MD5": output = MD5.HashData(input); break;
				case "SHA1": output = SHA1.HashData(input); break;
				case "SHA256": output = SHA256.HashData(input); break;
				case "SHA384": output = SHA384.HashData(input); break;
				case "SHA512": output = SHA512.HashData(input); break;
				case "SHA3256": output = SHA3_256.HashData(input); break;
				case "SHA3384": output = SHA3_384.HashData(input); break;
				case "SHA3512": output = SHA3_512.HashData(input); break;
				default: throw new CryptographicException("The hash algorithm " + algorithm + " is not supported.");
			}
			if (encode)
			{
				output = Encoding.ASCII.GetBytes(System.Convert.ToBase64String(output));
			}
		}
	}
}
