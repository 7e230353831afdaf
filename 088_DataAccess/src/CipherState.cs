using System;
using System.Security.Cryptography;
using System.Text;
using System.Numerics;

namespace DataAccess
{
	// A TLS 1.3 cipher suite and its AEAD state; its callers are PacketProtectionKeys, TlsHandshake2,
	// TlsHandshake (no twin in 087/089/090). It gives the suite's name, id (4865 AES-128-GCM, 4866 AES-256-GCM, 4867
	// ChaCha20-Poly1305), hash id (3 SHA-256, 4 SHA-384), AEAD name and key bits; h sets the key, n(nonce, aad, tag) the
	// nonce, associated data and (to decrypt) tag, n(data) seals (ciphertext and tag), l(data) opens; the statics are
	// RFC 8446's HKDF-Extract (o), HKDF-Expand-Label (A) and Derive-Secret (a). The TLS 1.0-1.2 suites (CBC under h, n and
	// l; hash id 2 SHA-1) are in CipherState.Tls12.cs.
	internal sealed partial class CipherState
	{
		private readonly string name;
		private readonly int id;
		private readonly int keyExchange;
		private readonly int hashId;
		private readonly string cipherName;
		private readonly int keyBits;
		private readonly int macKind;
		private readonly int flags;
		private readonly int version;
		private bool aes;
		private AesGcmTransformer aead;

		public CipherState(string name, int id, int keyExchange, int hashId, string cipherName, int keyBits, int macKind, int flags, int version)
		{
			this.name = name;
			this.id = id;
			this.keyExchange = keyExchange;
			this.hashId = hashId;
			this.cipherName = cipherName;
			this.keyBits = keyBits;
			this.macKind = macKind;
			this.flags = flags;
			this.version = version;
		}

		// the suite's AES flag (true for the AES-GCM suites, false for ChaCha20-Poly1305, as PacketProtectionKeys sets it)
		public void k(bool value) { aes = value; }

		// the suite id (PacketProtectionKeys compares it with 4865-4867)
		public int Hz() { return id; }

		// the suite name (PacketProtectionKeys' error text)
		public string Hp() { return name; }

		// the key length in bytes
		public int b() { return keyBits / 8; }

		// the hash id (3 SHA-256, 4 SHA-384)
		public int Hn() { return hashId; }

		// the IV length in bytes: 12 for the AEADs, the block size for the TLS 1.0-1.2 CBC suites
		public int M() { return macKind == 1 ? 12 : BlockSize(); }

		// the hash length in bytes (TlsHandshake's resumption and finished keys)
		public int R() { return HashLength(hashId); }

		// the AEAD under the suite (TlsHandshake2 checks its type)
		public object T() { return aead; }

		// sets the key (the IV goes in per record through n)
		public void h(byte[] key, byte[] iv)
		{
			this.key = key;
			if (macKind != 1)
			{
				SetCbcKey(key, iv);
				return;
			}
			aead = CryptoFactory.Create(cipherName == "AES-GCM" ? "aes-gcm" : "chacha20-poly1305");
			aead.SetKey(key);
			aead.SetTagSize(128);
			aead.SetNonce(iv);
		}

		// the nonce, associated data and the tag a decryption checks (null to encrypt)
		public void n(byte[] nonce, byte[] associatedData, byte[] tag)
		{
			aead.SetNonce(nonce);
			aead.SetAssociatedData(associatedData);
			aead.SetTag(tag);
		}

		// seals data: the ciphertext followed by the tag
		public byte[] n(byte[] data)
		{
			if (macKind != 1)
			{
				return Cbc(encryptor, data);
			}
			byte[] tag;
			byte[] sealedData = aead.Seal(true, data, 0, data.Length, out tag);
			byte[] result = new byte[sealedData.Length + tag.Length];
			Array.Copy(sealedData, result, sealedData.Length);
			Array.Copy(tag, 0, result, sealedData.Length, tag.Length);
			return result;
		}

		// opens data whose tag n set (throws when it does not match)
		public byte[] l(byte[] data)
		{
			if (macKind != 1)
			{
				return Cbc(decryptor, data);
			}
			byte[] tag;
			return aead.Seal(false, data, 0, data.Length, out tag);
		}

		// HKDF-Extract(salt, ikm)
		public static byte[] o(int hashId, byte[] salt, byte[] ikm)
		{
			return HKDF.Extract(HashName(hashId), ikm, salt);
		}

		// HKDF-Expand-Label(secret, label, context, length); the label goes after the prefix ("tls13 " when the last
		// argument is empty, as every caller passes it)
		public static byte[] A(int hashId, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] fullLabel = Concat(prefix.Length == 0 ? Encoding.ASCII.GetBytes("tls13 ") : prefix, label);
			byte[] info = new byte[2 + 1 + fullLabel.Length + 1 + context.Length];
			info[0] = (byte)(length >> 8);
			info[1] = (byte)length;
			info[2] = (byte)fullLabel.Length;
			Array.Copy(fullLabel, 0, info, 3, fullLabel.Length);
			info[3 + fullLabel.Length] = (byte)context.Length;
			Array.Copy(context, 0, info, 4 + fullLabel.Length, context.Length);
			return HKDF.Expand(HashName(hashId), secret, length, info);
		}

		// Derive-Secret(secret, label, transcript hash): HKDF-Expand-Label to the hash length
		public static byte[] a(int hashId, byte[] secret, byte[] label, byte[] transcriptHash, byte[] prefix)
		{
			return A(hashId, secret, label, transcriptHash, HashLength(hashId), prefix);
		}

		private static HashAlgorithmName HashName(int hashId)
		{
			switch (hashId)
			{
				case 2: return HashAlgorithmName.SHA1;
				case 3: return HashAlgorithmName.SHA256;
				case 4: return HashAlgorithmName.SHA384;
				default: throw new EdiException(202, "Unsupported hash: " + hashId);
			}
		}

		private static int HashLength(int hashId)
		{
			return hashId == 4 ? 48 : hashId == 2 ? 20 : 32;
		}

		private static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			Array.Copy(first, result, first.Length);
			Array.Copy(second, 0, result, first.Length, second.Length);
			return result;
		}
	}

	// PacketProtectionKeys' ChaCha20 header-protection transform (RFC 9001 5.4.4): f sets the key, the 12-byte nonce and
	// the 32-bit block counter (both from the sample); TransformFinalBlock ciphers the five zero bytes into the mask with
	// RFC 8439's ChaCha20 from that block on.
	internal sealed class ChaCha20HeaderProtection : ICryptoTransform
	{
		private readonly uint[] state = new uint[16];

		// key, nonce, counter (the caller settles it)
		public void f(byte[] key, byte[] nonce, long counter)
		{
			state[0] = 0x61707865; state[1] = 0x3320646e; state[2] = 0x79622d32; state[3] = 0x6b206574;
			for (int i = 0; i < 8; i++) state[4 + i] = BitConverter.ToUInt32(key, 4 * i);
			state[12] = (uint)counter;
			for (int i = 0; i < 3; i++) state[13 + i] = BitConverter.ToUInt32(nonce, 4 * i);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[inputCount];
			TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
			return output;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			byte[] block = new byte[64];
			for (int done = 0; done < inputCount; done += 64)
			{
				Block(block);
				state[12]++;
				for (int i = 0; i < 64 && done + i < inputCount; i++)
				{
					outputBuffer[outputOffset + done + i] = (byte)(inputBuffer[inputOffset + done + i] ^ block[i]);
				}
			}
			return inputCount;
		}

		// one 64-byte keystream block of the current state (RFC 8439 2.3)
		private void Block(byte[] output)
		{
			uint[] x = (uint[])state.Clone();
			for (int round = 0; round < 10; round++)
			{
				Quarter(x, 0, 4, 8, 12); Quarter(x, 1, 5, 9, 13); Quarter(x, 2, 6, 10, 14); Quarter(x, 3, 7, 11, 15);
				Quarter(x, 0, 5, 10, 15); Quarter(x, 1, 6, 11, 12); Quarter(x, 2, 7, 8, 13); Quarter(x, 3, 4, 9, 14);
			}
			for (int i = 0; i < 16; i++) BitConverter.TryWriteBytes(new Span<byte>(output, 4 * i, 4), x[i] + state[i]);
		}

		private static void Quarter(uint[] x, int a, int b, int c, int d)
		{
			x[a] += x[b]; x[d] = BitOperations.RotateLeft(x[d] ^ x[a], 16);
			x[c] += x[d]; x[b] = BitOperations.RotateLeft(x[b] ^ x[c], 12);
			x[a] += x[b]; x[d] = BitOperations.RotateLeft(x[d] ^ x[a], 8);
			x[c] += x[d]; x[b] = BitOperations.RotateLeft(x[b] ^ x[c], 7);
		}

		public bool CanReuseTransform => true;
		public bool CanTransformMultipleBlocks => true;
		public int InputBlockSize => 1;
		public int OutputBlockSize => 1;
		public void Dispose() { }
	}
}
