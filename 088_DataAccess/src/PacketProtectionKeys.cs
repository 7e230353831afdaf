/*
 * Holds one direction's packet protection material. Create expands a traffic secret into key, iv
 * and header-protection key with HkdfExpandLabel, then builds the header transform and a
 * CipherState for the payload. RotateKeys derives the next generation from the stored secret.
 * Suite ids 4865, 4866 and 4867 are the ones passed by CreateAes128Suite, CreateAes256Suite and
 * CreateChaCha20Suite.
 */
namespace DataAccess {
  internal sealed class PacketProtectionKeys {
    private System.Security.Cryptography.ICryptoTransform headerCipher;
    public byte[] secret = EmptyBytes.hmj;
    public byte[] key = EmptyBytes.hmj;
    public byte[] iv = EmptyBytes.hmj;
    public byte[] headerProtectionKey = EmptyBytes.hmj;
    public long packetNumber = -1;
    private CipherState cipher;
    private PacketProtectionKeys() {
    }

    /// <summary>
    /// For the AES suites the sample is encrypted directly with the ECB header transform. For suite
    /// 4867, sample bytes 0–4 and 4–12 are passed to StringUtil2 to produce the counter and nonce.
    /// The input is then replaced with five zero bytes, so the output depends only on the key,
    /// nonce and counter.
    /// </summary>
    public byte[] ApplyHeaderProtection(byte[] sample) {

      // When EmptyBytes.hmp is set, suite 4867 is refused before any key material is used.
      if (EmptyBytes.hmp && cipher.Hz() == 4867) {
        throw new EdiException("ChaCha is not supported in FIPS compliance mode.");
      }

      if (cipher.Hz() == 4867) {
        long counter = StringUtil2.h(sample, 0, 4, true);

        byte[] nonce = StringUtil2.a(sample, 4, 12);
        ((ChaCha20HeaderProtection)(object) headerCipher).f(headerProtectionKey, nonce, counter);
        sample = new byte[5];
      }

      byte[] returnVal = headerCipher.TransformFinalBlock(sample, 0, sample.Length);

      return returnVal;
    }

    public byte[] EncryptWithAad(byte[] data, byte[] header, byte[] nonce, byte[] tag) {
      cipher.n(nonce, header, tag);
      return cipher.l(data);
    }

    public byte[] SealPayload(byte[] data, byte[] header, byte[] nonce) {
      cipher.n(nonce, header, null);
      return cipher.n(data);
    }

    /// <summary>
    /// A null suite falls back to a 16-byte key, a 12-byte iv, hash id 3 and suite 4865, the same
    /// values CreateAes128Suite uses. The header-protection key has the payload key's length, so
    /// KeySize is 128 or 256 bits for 16- or 32-byte keys.
    /// </summary>
    public static PacketProtectionKeys Create(byte[] trafficSecret, CipherState suite) {
      PacketProtectionKeys keys = new PacketProtectionKeys();
      int keyLength = (null == (object) suite) ? 16 : suite.b();
      int hashId = (null == (object) suite) ? 3 : suite.Hn();
      int ivLength = (null == (object) suite) ? 12 : suite.M();
      keys.secret = trafficSecret;
      keys.key = HkdfExpandLabel(hashId, trafficSecret, "quic key", keyLength);
      keys.iv = HkdfExpandLabel(hashId, trafficSecret, "quic iv", ivLength);
      keys.headerProtectionKey = HkdfExpandLabel(hashId, trafficSecret, "quic hp", keyLength);
      int suiteId = (null == (object) suite) ? 4865 : suite.Hz();
      if (suiteId == 4865 || suiteId == 4866) {
        System.Security.Cryptography.SymmetricAlgorithm aes = CryptoFactory.a("AES");
        aes.Mode = System.Security.Cryptography.CipherMode.ECB;
        aes.KeySize = keyLength * 8;
        aes.Key = keys.headerProtectionKey;
        keys.headerCipher = aes.CreateEncryptor();
        // A 16-byte key selects the AES-128 suite, and any other length gets the AES-256 suite.
        keys.cipher = keyLength == 16 ? CreateAes128Suite() : CreateAes256Suite();
        keys.cipher.h(keys.key, EmptyBytes.hmj);
        return keys;
      }
      else if (suiteId == 4867) {
        System.Security.Cryptography.SymmetricAlgorithm chacha = CryptoFactory.a("chacha20");
        chacha.KeySize = keyLength * 8;
        chacha.Key = keys.headerProtectionKey;
        keys.headerCipher = chacha.CreateEncryptor();
        keys.cipher = CreateChaCha20Suite();
        keys.cipher.h(keys.key, EmptyBytes.hmj);
        return keys;
      }
      // This line is reachable only with a non-null suite, because a null suite is treated as
      // 4865.
      throw new EdiException(202, "Unsupported cipher: " + suite.Hp());
    }

    /// <summary>
    /// The next secret is expanded from the current one with the label "quic ku" at the same
    /// length, and the keys are rebuilt from it. The header-protection key and transform still come
    /// from current, so header protection stays the same across rotations.
    /// </summary>
    public static PacketProtectionKeys RotateKeys(PacketProtectionKeys current) {
      PacketProtectionKeys next = Create(HkdfExpandLabel(current.cipher.Hn(), current.secret, "quic ku", current.secret.Length), current.cipher);
      next.headerProtectionKey = StringUtil2.n(current.headerProtectionKey);

      next.headerCipher = current.headerCipher;
      return next;
    }

    public static byte[] HkdfExpandLabel(int hashId, byte[] secret, string label, int length) {
      return CipherState.A(hashId, secret, StringUtil2.xI(label), EmptyBytes.hmj, length, TlsHelper.EmptyBytes);
    }

    public static CipherState CreateAes128Suite() {
      CipherState suite = new CipherState("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
      suite.k(true);
      return suite;
    }

    public static CipherState CreateAes256Suite() {
      CipherState suite = new CipherState("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 1, 0, 772);
      suite.k(true);
      return suite;
    }

    public static CipherState CreateChaCha20Suite() {
      CipherState suite = new CipherState("TLS_CHACHA20_POLY1305_SHA256 ", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
      suite.k(false);
      return suite;
    }
  }
}
