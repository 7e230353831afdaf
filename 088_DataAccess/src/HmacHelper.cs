using System;
using System.Security.Cryptography;

namespace DataAccess
{
  /// <summary>
  /// Computes HMAC values with a hash algorithm that uses 64 byte blocks.
  /// </summary>
  sealed class HmacHelper
  {
    /// <summary>
    /// Computes the HMAC value.
    /// </summary>
    /// <param name="hasher">The hash algorithm.</param>
    /// <param name="key">The 64 byte HMAC key.</param>
    /// <param name="data">The data to hash.</param>
    /// <returns></returns>
    internal static byte[] ComputeHmac(HashAlgorithm hasher, byte[] key, byte[] data)
    {
      // The key must be exactly 64 bytes, as NormalizeHmacKey produces. 0x36 and 0x5c are the
      // standard HMAC inner and outer pad bytes.
      byte[] innerPad = new byte[64];
      for (int i = 0; i < 64; i++) innerPad[i] = (byte)(key[i] ^ 0x36);

      byte[] outerPad = new byte[64];
      for (int i = 0; i < 64; i++) outerPad[i] = (byte)(key[i] ^ 0x5c);

      byte[] innerInput = new byte[64 + data.Length];
      Clock.Y(innerPad, 0, innerInput, 0, 64);
      Clock.Y(data, 0, innerInput, 64, data.Length);

      // The inner hash covers the inner pad followed by the data.
      byte[] innerHash = hasher.ComputeHash(innerInput); // inner

      // The outer input is 64 bytes plus the digest size: 84 bytes for SHA-1 and 96 for SHA-256.
      byte[] outerInput = new byte[64 + innerHash.Length];
      Clock.Y(outerPad, 0, outerInput, 0, 64);
      Clock.Y(innerHash, 0, outerInput, 64, innerHash.Length);
      // outer
      return hasher.ComputeHash(outerInput);
    }

    /// <summary>
    /// Hashes a key longer than 64 bytes and pads it to 64 bytes.
    /// </summary>
    /// <param name="hasher">The hash algorithm.</param>
    /// <param name="key">The HMAC key.</param>
    /// <returns></returns>
    internal static byte[] NormalizeHmacKey(HashAlgorithm hasher, byte[] key)
    {
      // Keys over 64 bytes are first hashed, to 20 bytes for SHA-1 or 32 for SHA-256. Shorter
      // keys, or the hashed key, are padded with zeros to 64 bytes.
      if (key.Length > 64)
      {
        key = hasher.ComputeHash(key);
      }

      byte[] result = new Byte[64];
      Clock.Y(key, 0, result, 0, System.Math.Min(64, key.Length));
      return result;
    }
  }
}
