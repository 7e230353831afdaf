using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace DataAccess
{
	/// <summary>
	/// The PKCS#12 key derivation (RFC 7292, appendix B) over BouncyCastle's generator, as PfxCertificateStore.DecryptContent
	/// drives it for the pbeWithSHAAnd... content and key bags: V sets the salt, C the hash ("SHA1"), a(password) the
	/// password (as a BMPString, PKCS#12's form; "\0" the empty one with its terminator), R(iterations, bytes) derives the key (ID 1) and a(iterations, bytes) the IV (ID 2).
	/// </summary>
	internal sealed class PbeKeyDeriver
	{
		private byte[] salt = new byte[0];
		private string hashName = "SHA1";
		private string password = "";

		public void V(byte[] value) { salt = value; }

		public void C(string value) { hashName = value; }

		public void a(string value) { password = value ?? ""; }

		public byte[] R(int iterations, int count)
		{
			return ((KeyParameter)Generator(iterations).GenerateDerivedParameters("RC4", count * 8)).GetKey();
		}

		// The IV is the key material of ID 2, which BouncyCastle gives with a key (ID 1) of any size.
		public byte[] a(int iterations, int count)
		{
			return ((ParametersWithIV)Generator(iterations).GenerateDerivedParameters("RC4", 64, count * 8)).GetIV();
		}

		private Pkcs12ParametersGenerator Generator(int iterations)
		{
			Pkcs12ParametersGenerator generator = new Pkcs12ParametersGenerator(Org.BouncyCastle.Security.DigestUtilities.GetDigest(hashName));
			// "" and "\0" are the empty password's two forms that PfxCertificateStore tries in turn: no bytes, and the BMPString's
			// terminator alone (two zero bytes).
			string text = password.TrimEnd('\0');
			generator.Init(PbeParametersGenerator.Pkcs12PasswordToBytes(text.ToCharArray(), text.Length != password.Length), salt, iterations);
			return generator;
		}
	}
}
