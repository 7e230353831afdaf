/*
 * Encrypts and decrypts text with a key and IV that both come from one passphrase through
 * DeriveKey, using one AesCipher kept for the provider's lifetime. Each Encrypt and Decrypt call
 * loads the key and IV into that cipher again before feeding it data, so neither call relies on
 * the cipher state left by an earlier one.
 */
namespace SqlFunctions {
	internal sealed class Aes256Provider : EncryptionProvider {
		private readonly byte[] key;
		private readonly byte[] iv;
		private readonly AesCipher cipher;
		private Aes256Provider(byte[] key, byte[] iv) {
			this.cipher = new AesCipher();
			this.cipher.w(1);
			this.cipher.P(3);
			this.key = key;
			this.iv = iv;
		}
		/// <summary>
		/// Of the 48 derived bytes, bytes 0–31 become the key and bytes 32–47 the IV, so a given
		/// passphrase always yields the same pair.
		/// </summary>
		public static Aes256Provider FromPassphrase(string passphrase) {
			byte[] material = EncryptionProvider.DeriveKey(passphrase, 48);
			byte[] key = new byte[32];
			byte[] iv = new byte[16];
			SystemHelpers.CopyArray(material, 0, key, 0, 32);
			SystemHelpers.CopyArray(material, 32, iv, 0, 16);
			return new Aes256Provider(key, iv);
		}
		public override string GetTypeName() {
			return "AES256";
		}
		public override string Encrypt(string text) {
			byte[] data = StringUtil2.QS(text, "utf-8");
			this.cipher.X(this.key);
			this.cipher.k(this.iv);
			this.cipher.e(data);
			return StringUtil2.oY(this.cipher.d());
		}
		public override string Decrypt(string text) {
			byte[] data = StringUtil2.oR(text);
			this.cipher.X(this.key);
			this.cipher.k(this.iv);
			this.cipher.e(data);
			// Decrypt differs from Encrypt only by this H() call before the output is read.
			this.cipher.H();
			return StringUtil2.QQ(this.cipher.d(), "utf-8");
		}
		public override void Reset() {
		}
	}
}
