/*
 * Computes a keyed hash over data with a 64-byte block. NormalizeHmacKey hashes keys longer than
 * 64 bytes and zero-pads the key to exactly 64 bytes. ComputeHmac then hashes the key XOR 0x36
 * followed by the data, and hashes the key XOR 0x5c followed by that first digest.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace SqlFunctions {
	sealed class HmacHelper {
		/// <summary>
		/// Reads key[0] through key[63], so the key must be at least 64 bytes long; pass it through
		/// NormalizeHmacKey first.
		/// </summary>
		internal static byte[] ComputeHmac(HashAlgorithm algorithm, byte[] key, byte[] data) {
			byte[] opad = new byte[64];
			for (int i = 0; i < 64; i++) {
				opad[i] = (byte) (key[i] ^ 0x36);
			}
			byte[] ipad = new byte[64];
			for (int i = 0; i < 64; i++) {
				ipad[i] = (byte) (key[i] ^ 0x5c);
			}
			byte[] concat_ipad = new byte[64 + data.Length];
			SystemHelpers.CopyArray(opad, 0, concat_ipad, 0, 64);
			SystemHelpers.CopyArray(data, 0, concat_ipad, 64, data.Length);
			byte[] digest = algorithm.ComputeHash(concat_ipad);
			byte[] concat_opad = new byte[64 + digest.Length];
			SystemHelpers.CopyArray(ipad, 0, concat_opad, 0, 64);
			SystemHelpers.CopyArray(digest, 0, concat_opad, 64, digest.Length);
			return algorithm.ComputeHash(concat_opad);
		}

		internal static byte[] NormalizeHmacKey(HashAlgorithm algorithm, byte[] key) {
			if (key.Length > 64) {
                key = algorithm.ComputeHash(key);
			}
			byte[] normalized = new byte[64];
			SystemHelpers.CopyArray(key, 0, normalized, 0, Math.Min(64, key.Length));
			return normalized;
		}
	}
}
