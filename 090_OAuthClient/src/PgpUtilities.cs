using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// The OpenPGP helpers PublicKeyPacket calls, 088's OpenPgpUtil under 090's names: the time now, the EdDSA/ECDH point
	/// prefix (0x40), the names of the public-key algorithms, curves and packet types, the curves' OIDs (RFC 6637 and the
	/// 25519 drafts: 0 P-256, 1 P-384, 2 P-521, 3 Ed25519, 5 Curve25519, 10 secp256k1, 14/16/17 brainpoolP256r1/P384r1/P512r1),
	/// the key file's path, the hash of a fingerprint (MD5 for version 2 and 3 keys, SHA-1 for version 4), a hex dump and a
	/// formatted time. Times are milliseconds since 1970 (UTC).
	/// </summary>
	internal static partial class PgpUtilities
	{
		private static readonly int[] CurveIds = { 0, 1, 2, 3, 5, 10, 14, 16, 17 };

		private static readonly string[] CurveNames = { "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Curve25519", "secp256k1", "BrainpoolP256r1", "BrainpoolP384r1", "BrainpoolP512r1" };

		private static readonly string[] CurveOids = { "2A8648CE3D030107", "2B81040022", "2B81040023", "2B06010401DA470F01", "2B060104019755010501", "2B8104000A", "2B2403030208010107", "2B240303020801010B", "2B240303020801010D" };

		// 088's OpenPgpUtil.GetUnixTimestamp
		public static long P() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		// 088's OpenPgpUtil.StripEdPointPrefix
		public static byte[] S(byte[] point)
		{
			if (point == null || point.Length == 0 || point[0] != 0x40)
			{
				throw new CryptoException(109, "Unsupported EdDSA point format.");
			}
			byte[] raw = new byte[point.Length - 1];
			Array.Copy(point, 1, raw, 0, raw.Length);
			return raw;
		}

		// 088's OpenPgpUtil.AddEdPointPrefix
		public static byte[] Z(byte[] point)
		{
			byte[] prefixed = new byte[point.Length + 1];
			prefixed[0] = 0x40;
			Array.Copy(point, 0, prefixed, 1, point.Length);
			return prefixed;
		}

		// 088's OpenPgpUtil.GetPublicKeyAlgorithmName
		public static string Jt(int algorithm)
		{
			switch (algorithm)
			{
				case 1: return "RSA";
				case 2: return "RSA Encrypt-Only";
				case 3: return "RSA Sign-Only";
				case 16: return "ElGamal";
				case 17: return "DSA";
				case 18: return "ECDH";
				case 19: return "ECDSA";
				case 22: return "EdDSA";
				case 255: return "RSA-Legacy";
			}
			return "Unsupported public-key Algorithm!!!";
		}

		// 088's OpenPgpUtil.DescribePacketType
		public static string Describe(int tag)
		{
			switch (tag)
			{
				case 1: return "Public-Key Encrypted Session Key Packet";
				case 2: return "Signature Packet";
				case 3: return "Symmetric-Key Encrypted Session Key Packet";
				case 4: return "One-Pass Signature Packet";
				case 5: return "Secret-Key Packet";
				case 6: return "Public-Key Packet";
				case 7: return "Secret-Subkey Packet";
				case 8: return "Compressed Data Packet";
				case 9: return "Symmetrically Encrypted Data Packet";
				case 10: return "Marker Packet (Obsolete Literal Packet)";
				case 11: return "Literal Data Packet";
				case 12: return "Trust Packet";
				case 13: return "User ID Packet";
				case 14: return "Public-Subkey Packet";
				case 17: return "User Attribute Packet";
				case 18: return "Symmetrically Encrypted Integrity Protected Data Packet";
				case 19: return "Modification Detection Code Packet";
			}
			return "UNKNOWN Packet!!!";
		}

		// 088's OpenPgpUtil.GetEccOidBytes: an unknown curve is error 144
		public static byte[] Ew(int curve)
		{
			int index = Array.IndexOf(CurveIds, curve);
			if (index < 0)
			{
				throw new CryptoException(144, "Unknown ecc algorithm: " + curve + ".");
			}
			return Convert.FromHexString(CurveOids[index]);
		}

		// 088's OpenPgpUtil.GetEccAlgorithmId: -1 for an unknown OID
		public static int EL(byte[] oid)
		{
			int index = Array.IndexOf(CurveOids, Convert.ToHexString(oid ?? new byte[0]));
			return index < 0 ? -1 : CurveIds[index];
		}

		// 088's OpenPgpUtil.GetCurveName
		public static string ER(int curve)
		{
			int index = Array.IndexOf(CurveIds, curve);
			return index < 0 ? "" : CurveNames[index];
		}

		// 088's OpenPgpUtil.CombinePathParts: the folder, a separator when it has none at its end, the file name
		public static void r(string directory, string fileName, ByteBuffer output)
		{
			output.o();
			output.S(directory ?? "");
			if (output.N() != 0 && !output.SX("\\") && !output.SX("/"))
			{
				output.S(Path.DirectorySeparatorChar.ToString());
			}
			output.S(fileName);
		}

		// 088's OpenPgpUtil.CreateHash (OpenPGP's hash ids); under FIPS only the SHA ones
		public static CryptoAlgorithm N(int algorithm)
		{
			HashAlgorithmName name = HashName(algorithm);
			if (ConfigBase.gwl && algorithm == 1)
			{
				throw new CryptoException(126, "MD5 is not a FIPS compliant algorithm.");
			}
			return new CryptoAlgorithm(name);
		}

		// 088's OpenPgpUtil.FinishHash
		public static void B(CryptoAlgorithm hash, byte[] data, int length) { hash.Finish(data, length); }

		// 088's OpenPgpUtil.CopyResultToArray
		public static void q(CryptoAlgorithm hash, ByteQueue output) { output.Set(hash.Result()); }

		// 088's OpenPgpUtil.AppendChecksumBytes (the bytes in hex)
		public static void P(byte[] data, int length, ByteBuffer output) { output.S(Convert.ToHexString(data, 0, length)); }

		// 088's OpenPgpUtil.AppendFormattedDate
		public static void x(long millis, string format, ByteBuffer output)
		{
			output.S(DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime.ToString(format, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>A digest of the OpenPGP code (088's CryptoService as a hash): fed and finished at once, its value kept.</summary>
	internal partial class CryptoAlgorithm
	{
		private readonly HashAlgorithmName hashName;
		private byte[] result = new byte[0];

		public CryptoAlgorithm(HashAlgorithmName hashName) { this.hashName = hashName; }

		// 088's CryptoService.AppendHashDataRange(.., true)
		public void Finish(byte[] data, int length)
		{
			using (IncrementalHash hash = IncrementalHash.CreateHash(this.hashName))
			{
				hash.AppendData(data ?? new byte[0], 0, data == null ? 0 : length);
				this.result = hash.GetHashAndReset();
			}
		}

		public byte[] Result() { return this.result; }
	}

	/// <summary>A digest's bytes kept (088's DigestState, PublicKeyPacket's fingerprint cache).</summary>
	internal partial class ByteQueue
	{
		private byte[] data = new byte[0];

		public void Set(byte[] value) { this.data = value ?? new byte[0]; }

		// 088's DigestState.R (its length)
		public int q() { return this.data.Length; }

		// 088's DigestState.i (its bytes)
		public byte[] g() { return this.data; }

		// 088's DigestState copy (PublicKeyPacket.CopyFrom)
		public void Ij(ByteQueue other) { this.data = (byte[])other.data.Clone(); }
	}

	/// <summary>An ElGamal key (088's ElGamalKey): d the prime p, S the generator g, O the public y.</summary>
	internal partial class ElGamalParameters
	{
		public byte[] d;
		public byte[] S;
		public byte[] O;
	}

	/// <summary>
	/// The name a public key's file goes under (088's KeyParameterEncoder): the keygrip, SHA-1 of the RSA modulus or of
	/// the "(1:p&lt;len&gt;:&lt;bytes&gt;)" atoms of the DSA (pqgy) and ElGamal (pgy) values, in upper-case hex.
	/// </summary>
	internal static class KeyEncoder
	{
		// 088's KeyParameterEncoder.b
		public static void W(object keyParameters, ByteBuffer output)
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
				else if (keyParameters is ElGamalParameters)
				{
					ElGamalParameters elGamal = (ElGamalParameters)keyParameters;
					Element(sha1, 'p', elGamal.d); Element(sha1, 'g', elGamal.S); Element(sha1, 'y', elGamal.O);
				}
				else
				{
					throw new CryptoException(109, "No key file name for this public-key algorithm.");
				}
				output.S(Convert.ToHexString(sha1.GetHashAndReset()));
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

	internal static partial class ArrayHelper
	{
		// 088's DictionaryUtil.C (Array.Copy)
		public static void V(Array source, int sourceIndex, Array target, int targetIndex, int length) { Array.Copy(source, sourceIndex, target, targetIndex, length); }
	}

	internal static partial class PacketByteBufferNames
	{
		// 088's ByteBuffer2.g(byte): one byte appended (PublicKeyPacket's KDF length octet)
		public static void u(this ByteBuffer buffer, char value) { buffer.F((byte)value); }
	}

	internal partial class ConfigBase
	{
		// 088's EmptyBytes.hmp: the FIPS-compliant mode of the process (SecurityConfig's UseFIPSCompliantAPI)
		public static bool gwl { get { return SecurityConfig.UseFipsCompliantApi; } }
	}
}
