using System;
using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The name a public key's file goes under (PublicKeyPacket.EncodeKeyParameters, which SaveKeyToFile follows with ".key"): the
	/// caller settles it as the key's keygrip, the name the "protected-private-key" files ProtectedKeyImporter reads are stored
	/// under: SHA-1 of the RSA modulus, or of the "(1:p<len>:<bytes>)" atoms of the DSA (pqgy) and ElGamal (pgy) values, in
	/// upper-case hex.
	/// </summary>
	internal static partial class KeyParameterEncoder
	{
		// PublicKeyPacket.EncodeKeyParameters: the keygrip of GetKeyParameters' RSAParameters, DSAParameters or ElGamalKey into output
		public static void b(object keyParameters, ByteBuffer2 output)
		{
			using (IncrementalHash sha1 = IncrementalHash.CreateHash(HashAlgorithmName.SHA1))
			{
				if (keyParameters is RSAParameters)
				{
					sha1.AppendData(Unsigned(((RSAParameters)keyParameters).Modulus));
				}
				else if (keyParameters is DSAParameters)
				{
					DSAParameters dsa = (DSAParameters)keyParameters;
					Element(sha1, 'p', dsa.P); Element(sha1, 'q', dsa.Q); Element(sha1, 'g', dsa.G); Element(sha1, 'y', dsa.Y);
				}
				else if (keyParameters is ElGamalKey)
				{
					ElGamalKey elGamal = (ElGamalKey)keyParameters;
					Element(sha1, 'p', elGamal.B); Element(sha1, 'g', elGamal.C); Element(sha1, 'y', elGamal.k);
				}
				else
				{
					throw new EdiException(109, "No key file name for this public-key algorithm.");
				}
				output.x(Convert.ToHexString(sha1.GetHashAndReset()));
			}
		}

		private static void Element(IncrementalHash hash, char name, byte[] value)
		{
			byte[] data = Unsigned(value);
			hash.AppendData(Encoding.ASCII.GetBytes("(1:" + name + data.Length + ":"));
			hash.AppendData(data);
			hash.AppendData(new byte[] { (byte)')' });
		}

		// a value as a positive integer's bytes: no leading zeros, one zero byte when the top bit is set
		private static byte[] Unsigned(byte[] value)
		{
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0) start++;
			bool pad = (value[start] & 0x80) != 0;
			byte[] result = new byte[value.Length - start + (pad ? 1 : 0)];
			Array.Copy(value, start, result, pad ? 1 : 0, value.Length - start);
			return result;
		}
	}
}
