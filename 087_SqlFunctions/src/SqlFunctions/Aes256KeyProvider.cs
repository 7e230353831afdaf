/*
 * Builds an EncryptionProvider from a fixed 32-byte key and passes that key with the data to a
 * PublicKeyCipher. Text goes in through StringUtil2 with the utf-8 encoding name and comes back
 * out the same way. The key comes either from text decoded through StringUtil2.oR or from
 * DeriveKey, and which path was taken decides the reported type name.
 */
using System;
namespace SqlFunctions {
	internal sealed class Aes256KeyProvider : EncryptionProvider {
		private readonly byte[] key;
		private readonly PublicKeyCipher cipher;
		private readonly bool isNewFormat;
		private Aes256KeyProvider(byte[] key, bool isNewFormat) {
			this.cipher = new PublicKeyCipher();
			this.key = key;
			this.isNewFormat = isNewFormat;
		}
		/// <summary>
		/// Derives 48 bytes but keeps only the first 32 as the key.
		/// </summary>
		public static Aes256KeyProvider FromKeyString(string keyText) {
			byte[] material = EncryptionProvider.DeriveKey(keyText, 48);
			byte[] key = new byte[32];
			SystemHelpers.CopyArray(material, 0, key, 0, 32);
			return new Aes256KeyProvider(key, false);
		}
		/// <summary>
		/// Uses the first 32 bytes of StringUtil2.oR(keyText) when that result has at least 32
		/// bytes. A shorter or null result, or any exception, falls back to FromKeyString, whose
		/// provider reports "AES256PK" rather than "AES256PKNEW".
		/// </summary>
		public static Aes256KeyProvider CreateWithFallback(string keyText) {
			try {
				byte[] decoded = StringUtil2.oR(keyText);
				if ((decoded != null) && (decoded.Length >= 32)) {
					byte[] key = new byte[32];
					SystemHelpers.CopyArray(decoded, 0, key, 0, 32);
					return new Aes256KeyProvider(key, true);
				}
			} catch (Exception) {
			}
			return Aes256KeyProvider.FromKeyString(keyText);
		}
		public override string GetTypeName() {
			if (!this.isNewFormat) {
				return "AES256PK";
			}
			return "AES256PKNEW";
		}
		public override string Encrypt(string text) {
			byte[] data = StringUtil2.QS(text, "utf-8");
			return StringUtil2.oY(this.cipher.m(this.key, data));
		}
		public override string Decrypt(string text) {
			byte[] data = StringUtil2.oR(text);
			return StringUtil2.QQ(this.cipher.i(this.key, data), "utf-8");
		}
		public override void Reset() {
		}
	}
}
