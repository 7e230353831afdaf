using System;
using System.Security.Cryptography;

namespace DataAccess
{
	// CipherState's TLS 1.0-1.2 side, which TlsHandshake and HandshakeContext (PortableCoreLib) call (087's
	// CipherSuite, the twin, is out on the same members): the suite table (RFC 5246 A.5, RFC 4492/8422 ECDHE, RFC 5288/5289
	// GCM, RFC 8446 B.4), the selection (H) and offer (Y) of suites, the CBC record cipher and the record MAC's key and
	// hash. Key-exchange kinds (i): 0 TLS 1.3, 1 RSA, 7 DHE_RSA, 11 ECDHE_ECDSA, 12 ECDHE_RSA (the record layer's switch
	// numbers; 2 RSA_EXPORT, 5-10 DH, 13-15 static/anon ECDH have no suite here).
	internal sealed partial class CipherState
	{
		private byte[] key = EmptyBytes.hmj;
		private byte[] macKey = EmptyBytes.hmj;
		private byte[] implicitIv = EmptyBytes.hmj;
		private ICryptoTransform encryptor;
		private ICryptoTransform decryptor;

		// SSL 3.0's pads (RFC 6101 5.2.3.1): MD5 pad_2 (X) and pad_1 (dix), SHA-1 pad_2 (t) and pad_1 (diy)
		public static readonly byte[] X = Pad(0x5c, 48);
		public static readonly byte[] dix = Pad(0x36, 48);
		public static readonly byte[] t = Pad(0x5c, 40);
		public static readonly byte[] diy = Pad(0x36, 40);

		// id, key exchange kind, cipher, MAC/PRF hash id (2 SHA-1, 3 SHA-256, 4 SHA-384), newest first
		private static readonly object[][] Table =
		{
			new object[] { 4866, 0, "AES_256_GCM", 4 }, new object[] { 4865, 0, "AES_128_GCM", 3 }, new object[] { 4867, 0, "CHACHA20_POLY1305", 3 },
			new object[] { 49196, 11, "AES_256_GCM", 4 }, new object[] { 49195, 11, "AES_128_GCM", 3 },
			new object[] { 49200, 12, "AES_256_GCM", 4 }, new object[] { 49199, 12, "AES_128_GCM", 3 },
			new object[] { 49188, 11, "AES_256_CBC", 4 }, new object[] { 49187, 11, "AES_128_CBC", 3 },
			new object[] { 49192, 12, "AES_256_CBC", 4 }, new object[] { 49191, 12, "AES_128_CBC", 3 },
			new object[] { 49162, 11, "AES_256_CBC", 2 }, new object[] { 49161, 11, "AES_128_CBC", 2 },
			new object[] { 49172, 12, "AES_256_CBC", 2 }, new object[] { 49171, 12, "AES_128_CBC", 2 },
			new object[] { 159, 7, "AES_256_GCM", 4 }, new object[] { 158, 7, "AES_128_GCM", 3 },
			new object[] { 107, 7, "AES_256_CBC", 3 }, new object[] { 103, 7, "AES_128_CBC", 3 },
			new object[] { 57, 7, "AES_256_CBC", 2 }, new object[] { 51, 7, "AES_128_CBC", 2 },
			new object[] { 157, 1, "AES_256_GCM", 4 }, new object[] { 156, 1, "AES_128_GCM", 3 },
			new object[] { 61, 1, "AES_256_CBC", 3 }, new object[] { 60, 1, "AES_128_CBC", 3 },
			new object[] { 53, 1, "AES_256_CBC", 2 }, new object[] { 47, 1, "AES_128_CBC", 2 },
			new object[] { 10, 1, "3DES_EDE_CBC", 2 },
		};

		// a new state for a suite id (CipherContext.a), or null when the suite is not in the table
		public static CipherState ForId(int id)
		{
			foreach (object[] row in Table)
			{
				if ((int)row[0] == id)
				{
					int kind = (int)row[1];
					string cipher = (string)row[2];
					int hashId = (int)row[3];
					bool aead = cipher.EndsWith("GCM", StringComparison.Ordinal) || cipher.StartsWith("CHACHA", StringComparison.Ordinal);
					int bits = cipher.Contains("256") || cipher.StartsWith("CHACHA", StringComparison.Ordinal) ? 256 : cipher.StartsWith("3DES", StringComparison.Ordinal) ? 192 : 128;
					string hash = hashId == 2 ? "SHA" : hashId == 3 ? "SHA256" : "SHA384";
					string name = kind == 0 ? "TLS_" + cipher + "_" + hash : "TLS_" + KindName(kind) + "_WITH_" + cipher + "_" + hash;
					string cipherName = aead ? (cipher.EndsWith("GCM", StringComparison.Ordinal) ? "AES-GCM" : "CHACHA20-POLY1305") : cipher.StartsWith("3DES", StringComparison.Ordinal) ? "3DES-CBC" : "AES-CBC";
					CipherState state = new CipherState(name, id, kind, hashId, cipherName, bits, aead ? 1 : 0, 0, kind == 0 ? 772 : 771);
					state.k(cipherName == "AES-GCM");
					return state;
				}
			}
			return null;
		}

		// the suite's name, "Unknown ..." for ids outside the table (TlsHandshake skips those when it logs the offer)
		public static string C(int id)
		{
			CipherState state = ForId(id);
			return state != null ? state.name : "Unknown (0x" + id.ToString("X4") + ")";
		}

		// the server's choice among the client's suites (client order): in the filter, in the version (TLS 1.3 suites first
		// when TLS 1.3 is negotiated), fitting the certificate's key, with a group for ECDHE; null when none fits
		public static CipherState H(int[] offered, CertificateHandle certificate, ObjectList3 groups, string filter, bool requireClientAuth, bool allowWeakKeys, bool tls13, short version)
		{
			for (int pass = tls13 ? 0 : 1; pass < 2; pass++)
			{
				foreach (int id in offered)
				{
					CipherState state = ForId(id);
					if (state == null || !Allowed(state, filter, allowWeakKeys) || (state.version == 772) != (pass == 0))
					{
						continue;
					}
					if (pass == 1 && state.MinVersion() > version)
					{
						continue;
					}
					int keyType = certificate == null ? 0 : certificate.AZ();
					if ((state.keyExchange == 1 || state.keyExchange == 7 || state.keyExchange == 12) && keyType != 1)
					{
						continue;
					}
					if (state.keyExchange == 11 && keyType != 3)
					{
						continue;
					}
					if (state.YU() && (groups == null || groups.Count == 0))
					{
						continue;
					}
					if (state.YV() && requireClientAuth)
					{
						continue;
					}
					return state;
				}
			}
			return null;
		}

		// the suites a client offers up to maxVersion (TLS 1.3's only when TLS 1.3 is enabled, the others when a lower
		// version is); in FIPS mode (fips) only AES suites with SHA-2 or SHA-1 MACs, which all of the table's AES suites are
		public static int[] Y(string filter, int maxVersion, bool allowWeakKeys, int enabledVersions, bool fips)
		{
			ObjectList3 ids = new ObjectList3();
			foreach (object[] row in Table)
			{
				CipherState state = ForId((int)row[0]);
				bool tls13 = state.version == 772;
				if (!Allowed(state, filter, allowWeakKeys) || (fips && state.cipherName == "CHACHA20-POLY1305"))
				{
					continue;
				}
				if (tls13 ? maxVersion >= 772 && (enabledVersions & 12288) != 0 : state.MinVersion() <= Math.Min(maxVersion, 771) && (enabledVersions & 4095) != 0)
				{
					ids.Add(state.id);
				}
			}
			int[] result = new int[ids.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (int)ids[i];
			}
			return result;
		}

		// whether any offered suite is an ECC one (the client then sends supported_groups and ec_point_formats, RFC 8422 5.1)
		public static bool CX(int[] suites)
		{
			foreach (int id in suites)
			{
				if (Ck(id))
				{
					return true;
				}
			}
			return false;
		}

		// whether the suite is an ECC one (the server then answers ec_point_formats)
		public static bool Ck(int id)
		{
			CipherState state = ForId(id);
			return state != null && state.YU();
		}

		// the keyed-hash name of a hash id (CryptoService.InitializeKeyedHash for the PSK binder)
		public static string q(int hashId)
		{
			return hashId == 4 ? "hmacsha384" : hashId == 2 ? "hmacsha1" : "hmacsha256";
		}

		private static bool Allowed(CipherState state, string filter, bool allowWeakKeys)
		{
			if (!allowWeakKeys && state.keyBits < 128)
			{
				return false;
			}
			if (filter == null || filter.Length == 0 || filter == "*")
			{
				return true;
			}
			foreach (string part in filter.Split(','))
			{
				string name = part.Trim();
				if (name.Equals(state.name, StringComparison.OrdinalIgnoreCase) || name.Equals(state.id.ToString(), StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		private static string KindName(int kind)
		{
			switch (kind)
			{
				case 1: return "RSA";
				case 7: return "DHE_RSA";
				case 11: return "ECDHE_ECDSA";
				case 12: return "ECDHE_RSA";
				default: return "";
			}
		}

		private static byte[] Pad(byte value, int length)
		{
			byte[] pad = new byte[length];
			for (int i = 0; i < length; i++) pad[i] = value;
			return pad;
		}

		// the lowest version the suite runs under: GCM and SHA-256/384 suites need TLS 1.2 (RFC 5246 1.2)
		private int MinVersion() { return version == 772 ? 772 : macKind == 1 || hashId != 2 ? 771 : 768; }

		private int BlockSize() { return cipherName == "3DES-CBC" ? 8 : 16; }

		// the suite's name (TlsHandshake logs the selected suite as the state)
		public override string ToString() { return name; }

		// the key exchange kind (the record layer's switches)
		public int i() { return keyExchange; }

		// the key exchange's name (the handshake summary)
		public string n() { return keyExchange == 0 ? "" : KindName(keyExchange); }

		// the bulk cipher's name (the summary and SSLNegotiatedCipher)
		public string U() { return cipherName; }

		// anonymous key exchange (no certificate): none in the table
		public bool YV() { return keyExchange == 9 || keyExchange == 10 || keyExchange == 15; }

		// the server signs its key exchange with RSA (MD5SHA1 before TLS 1.2) rather than DSA
		public bool YH() { return keyExchange == 1 || keyExchange == 2 || keyExchange == 7 || keyExchange == 8 || keyExchange == 12 || keyExchange == 14; }

		// an elliptic-curve key exchange
		public bool YU() { return keyExchange >= 11 && keyExchange <= 15; }

		// a static ECDH one (the group is the certificate's curve)
		public bool YT() { return keyExchange == 13 || keyExchange == 14; }

		// an export suite (none in the table)
		public bool Ys() { return (flags & 1) != 0; }

		// an export suite's final key length in bytes
		public int l() { return keyBits / 8; }

		// an AEAD suite
		public bool HT() { return macKind == 1; }

		// a stream cipher (no padding, no explicit IV): none in the table
		public bool HU() { return false; }

		// the AEAD tag length
		public int HV() { return 16; }

		// the highest version the suite runs under (772 TLS 1.3, 771 otherwise)
		public int Hi() { return version; }

		// the record MAC's (or TLS 1.3's finished) hash name
		public string HM() { return hashId == 4 ? "SHA384" : hashId == 2 ? "SHA1" : "SHA256"; }

		// the MAC key (CipherContext.b sets it)
		public byte[] HY() { return macKey; }

		public void SetMacKey(byte[] value) { macKey = value; }

		// SSL 3.0's pad_1 and pad_2 for the MAC hash (SHA-1's: the table's SSL 3.0 suites MAC with SHA-1)
		public byte[] Hb() { return diy; }

		public byte[] Hl() { return t; }

		// Finished's verify_data length (RFC 5246 7.4.9)
		public int YF() { return 12; }

		// the handshake hash HandshakeContext uses: 0 MD5+SHA-1 before TLS 1.2, 1 SHA-256, 2 SHA-384
		public int T(int protocolVersion) { return protocolVersion < 771 ? 0 : hashId == 4 ? 2 : 1; }

		// the bulk key (debug logging)
		public byte[] p() { return key; }

		// TLS 1.2 GCM's implicit nonce part (RFC 5288 3), CipherContext.o sets it
		public byte[] z() { return implicitIv; }

		public void SetImplicitIv(byte[] value) { implicitIv = value; }

		// HMAC of data under the MAC key with the suite's hash (the record MAC, TLS 1.3's Finished)
		public byte[] o(byte[] data)
		{
			switch (HM())
			{
				case "SHA384": return HMACSHA384.HashData(macKey, data);
				case "SHA1": return HMACSHA1.HashData(macKey, data);
				default: return HMACSHA256.HashData(macKey, data);
			}
		}

		private void SetCbcKey(byte[] bulkKey, byte[] iv)
		{
			SymmetricAlgorithm algorithm = cipherName == "3DES-CBC" ? TripleDES.Create() : Aes.Create();
			algorithm.Mode = CipherMode.CBC;
			algorithm.Padding = PaddingMode.None;
			encryptor = algorithm.CreateEncryptor(bulkKey, iv);
			decryptor = algorithm.CreateDecryptor(bulkKey, iv);
		}

		// CBC over whole blocks, the chaining carried from record to record (TLS 1.0's IV is the last block, RFC 2246 6.2.3.2)
		private static byte[] Cbc(ICryptoTransform transform, byte[] data)
		{
			if (data.Length % transform.InputBlockSize != 0)
			{
				throw new EdiException(286, "Invalid length of an encrypted packet");
			}
			byte[] output = new byte[data.Length];
			transform.TransformBlock(data, 0, data.Length, output, 0);
			return output;
		}
	}
}
