// The cipher of the stored OAuth settings (OAuthManager: "encrypted:<scheme>:<text>"), like its readable twin, 090's
// Encryptor family of src/MultipleResultSet.cs with CryptoHelper's password cipher and the components added for it there
// (src/KeyProvider.cs, CipherCodes; src/CryptoComponents.cs, BlockCipher): N (Create) by the scheme's
// name, AES256 (a key and IV derived from the passphrase, 48 Latin-1 bytes padded with zeros; AES in CFB with zero
// padding), AES256PK and AES256PKNEW (a 32-byte key, derived as AES256's or, for AES256PKNEW, read as base 64 when it
// holds 32 bytes; each text under a fresh random data key: iv | data key under the key | data under the data key, AES
// in CFB without padding), PASSWORD (the password padded with spaces to 16 characters, at most 16, as the AES key in
// ECB with PKCS #7); an unknown name gives none. OrY the scheme's name (GetAlgorithmName: AES256PK when AES256PKNEW's
// key was derived), OrD encrypts (UTF-8, base 64 out), Orz decrypts, Orn clears (nothing to clear: ClearKeys), r the
// salt bytes (SaltBytes, eight zeros) that OAuthManager makes the default password of, through StringUtil.GZ (090's
// StringUtil2.BytesToString: the bytes as UTF-8 text). 090's AES256 sets its key and IV before encrypting only and
// decrypts with the cipher state an earlier call left; here both directions set them.
using System;
using System.Security.Cryptography;
using System.Text;

namespace ODataProvider {
    internal abstract partial class Encryptor {
        public static byte[] r = new byte[8];

        public abstract string OrY();

        public abstract string OrD(string text);

        public abstract string Orz(string text);

        public abstract void Orn();

        public static Encryptor N(string method, string key) {
            if (method.Equals("AES256")) {
                return Aes256Encryptor.Create(key);
            }
            if (method.Equals("AES256PK")) {
                return KeyPairEncryptor.CreateLegacy(key);
            }
            if (method.Equals("AES256PKNEW")) {
                return KeyPairEncryptor.CreateAuto(key);
            }
            if (method.Equals("PASSWORD")) {
                return new PasswordEncryptor(key);
            }
            return null;
        }

        internal static byte[] DeriveKey(string secret, int length) {
            byte[] source = Encoding.Latin1.GetBytes(secret ?? "");
            byte[] result = new byte[length];
            Buffer.BlockCopy(source, 0, result, 0, Math.Min(source.Length, length));
            return result;
        }

        /// <summary>AES by the component's codes: mode 1 ECB, 3 CFB of one block; padding 0 PKCS #7, 1 zeros, 2 none.</summary>
        internal static byte[] Run(byte[] key, byte[] iv, byte[] input, int mode, int padding, bool encrypt) {
            CipherMode cipherMode = mode == 1 ? CipherMode.ECB : CipherMode.CFB;
            PaddingMode paddingMode = padding == 0 ? PaddingMode.PKCS7 : padding == 1 ? PaddingMode.Zeros : PaddingMode.None;
            bool decryptBlocks = !encrypt && cipherMode == CipherMode.ECB;
            using (Aes aes = Aes.Create()) {
                aes.Key = key;
                byte[] block = new byte[16];
                EvdeFen.Sql.BlockModeCipher cipher = new EvdeFen.Sql.BlockModeCipher(block, () => (decryptBlocks ? aes.DecryptEcb(block, PaddingMode.None) : aes.EncryptEcb(block, PaddingMode.None)).CopyTo(block, 0), iv, cipherMode, paddingMode, 128, encrypt);
                return cipher.TransformFinalBlock(input, 0, input.Length);
            }
        }
    }

    internal sealed class Aes256Encryptor : Encryptor {
        private readonly byte[] key;
        private readonly byte[] iv;

        private Aes256Encryptor(byte[] key, byte[] iv) {
            this.key = key;
            this.iv = iv;
        }

        public static Aes256Encryptor Create(string passphrase) {
            byte[] material = DeriveKey(passphrase, 48);
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            Buffer.BlockCopy(material, 0, key, 0, 32);
            Buffer.BlockCopy(material, 32, iv, 0, 16);
            return new Aes256Encryptor(key, iv);
        }

        public override string OrY() { return "AES256"; }

        public override string OrD(string text) { return Convert.ToBase64String(Run(key, iv, Encoding.UTF8.GetBytes(text ?? ""), 3, 1, true)); }

        public override string Orz(string text) { return Encoding.UTF8.GetString(Run(key, iv, Convert.FromBase64String(text), 3, 1, false)); }

        public override void Orn() { }
    }

    internal sealed class KeyPairEncryptor : Encryptor {
        private readonly byte[] key;
        private readonly bool useNewKdf;

        private KeyPairEncryptor(byte[] key, bool useNewKdf) {
            this.key = key;
            this.useNewKdf = useNewKdf;
        }

        public static KeyPairEncryptor CreateLegacy(string key) {
            byte[] material = DeriveKey(key, 48);
            byte[] keyBytes = new byte[32];
            Buffer.BlockCopy(material, 0, keyBytes, 0, 32);
            return new KeyPairEncryptor(keyBytes, false);
        }

        public static KeyPairEncryptor CreateAuto(string key) {
            try {
                byte[] decoded = Convert.FromBase64String(key);
                if (decoded.Length >= 32) {
                    byte[] keyBytes = new byte[32];
                    Buffer.BlockCopy(decoded, 0, keyBytes, 0, 32);
                    return new KeyPairEncryptor(keyBytes, true);
                }
            }
            catch (Exception) {
            }
            return CreateLegacy(key);
        }

        public override string OrY() { return useNewKdf ? "AES256PKNEW" : "AES256PK"; }

        public override string OrD(string text) {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            byte[] dataKey = RandomNumberGenerator.GetBytes(32);
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] encryptedData = Seal(dataKey, new byte[16], data, true);
            byte[] encryptedKey = Seal(key, iv, dataKey, true);
            byte[] result = new byte[iv.Length + encryptedKey.Length + encryptedData.Length];
            Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
            Buffer.BlockCopy(encryptedKey, 0, result, iv.Length, encryptedKey.Length);
            Buffer.BlockCopy(encryptedData, 0, result, iv.Length + encryptedKey.Length, encryptedData.Length);
            return Convert.ToBase64String(result);
        }

        public override string Orz(string text) {
            byte[] data = Convert.FromBase64String(text);
            byte[] iv = new byte[16];
            byte[] encryptedKey = new byte[32];
            byte[] encryptedData = new byte[data.Length - 16 - 32];
            Buffer.BlockCopy(data, 0, iv, 0, 16);
            Buffer.BlockCopy(data, 16, encryptedKey, 0, 32);
            Buffer.BlockCopy(data, 48, encryptedData, 0, encryptedData.Length);
            byte[] dataKey = Seal(key, iv, encryptedKey, false);
            return Encoding.UTF8.GetString(Seal(dataKey, new byte[16], encryptedData, false));
        }

        public override void Orn() { }

        private static byte[] Seal(byte[] key, byte[] iv, byte[] input, bool encrypt) {
            if (input == null || input.Length == 0) {
                return new byte[0];
            }
            return Run(key, iv, input, 3, 2, encrypt);
        }
    }

    internal sealed class PasswordEncryptor : Encryptor {
        private readonly string password;

        public PasswordEncryptor(string password) {
            this.password = password;
        }

        public override string OrY() { return "PASSWORD"; }

        public override string OrD(string text) {
            try {
                return Convert.ToBase64String(Run(PassKey("encrypt"), new byte[16], Encoding.UTF8.GetBytes(text ?? ""), 1, 0, true));
            }
            catch (Exception e) {
                throw new Exception("Unable to decrypt value: " + e.Message);
            }
        }

        public override string Orz(string text) {
            try {
                return Encoding.UTF8.GetString(Run(PassKey("decrypt"), new byte[16], Convert.FromBase64String(text), 1, 0, false));
            }
            catch (Exception e) {
                throw new Exception("Unable to decrypt value: " + e.Message);
            }
        }

        public override void Orn() { }

        private byte[] PassKey(string use) {
            if (password.Length > 16) {
                throw new Exception("The password of " + use + " should be less than 16 bit.");
            }
            return Encoding.UTF8.GetBytes(password.PadRight(16, ' '));
        }
    }

    public static partial class StringUtil {
        public static string GZ(byte[] data) { return data == null ? null : Encoding.UTF8.GetString(data); }
    }
}
