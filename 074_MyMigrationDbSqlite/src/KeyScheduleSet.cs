internal abstract partial class KeyScheduleSet {
    private readonly System.Security.Cryptography.SymmetricAlgorithm[] algorithms;

    /// <summary>
    /// The numeric salt is turned into bytes by sw before the byte-array constructor runs.
    /// </summary>
    public KeyScheduleSet(byte[] password, long salt)
      : this(password, sw(salt)) {
    }

    public KeyScheduleSet(byte[] password, byte[] salt) {
        // One derive-bytes stream feeds all five ciphers, so each GetBytes call continues where
        // the last stopped and every cipher gets different key and IV bytes; reordering these
        // calls changes every key.
        FallbackDeriveBytes deriveBytes = new FallbackDeriveBytes(password, salt, 1);
        System.Security.Cryptography.SymmetricAlgorithm[] result = new System.Security.Cryptography.SymmetricAlgorithm[5];
        for (int index = 0; index < 5; ++index) {
          DefaultSymmetricCipher inner = new DefaultSymmetricCipher();
          KeyedCipher cipher = new KeyedCipher(new System.Security.Cryptography.SymmetricAlgorithm[1] {
            (System.Security.Cryptography.SymmetricAlgorithm) inner
          });
          // Key length in bytes is KeySize / 8, e.g. a 256-bit key takes 32 bytes.
          cipher.Key = deriveBytes.GetBytes(cipher.KeySize / 8);
          // The IV is read after the key, sized by jp() / 8 in the same way.
          cipher.IV = deriveBytes.GetBytes(cipher.jp() / 8);
          result[index] = (System.Security.Cryptography.SymmetricAlgorithm) cipher;
        }
        this.algorithms = result;
    }
}
