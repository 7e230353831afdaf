/*
 * Base for the text encryption providers, with a factory that picks a subclass by exact,
 * case-sensitive type name and returns null for any other name.
 */
using System;
namespace SqlFunctions {
	internal abstract class EncryptionProvider {
		public static byte[] DefaultSalt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
		public abstract string GetTypeName();
		public abstract string Encrypt(string text);
		public abstract string Decrypt(string text);
		public abstract void Reset();
		protected EncryptionProvider() {
		}
		public static EncryptionProvider Create(string type, string key) {
			if (type.Equals("AES256")) {
				return Aes256Provider.FromPassphrase(key);
			}
			if (type.Equals("AES256PK")) {
				return Aes256KeyProvider.FromKeyString(key);
			}
			if (type.Equals("AES256PKNEW")) {
				return Aes256KeyProvider.CreateWithFallback(key);
			}
			if (type.Equals("PASSWORD")) {
				return PasswordProvider.FromPassword(key);
			}
			return null;
		}
		/// <summary>
		/// Copies the bytes from StringUtil2.QJ into a zero-filled array of exactly size bytes. A
		/// 10-byte source with size 48 leaves bytes 10–47 zero, and a 60-byte source is cut to its
		/// first 48.
		/// </summary>
		public static byte[] DeriveKey(string key, int size) {
			byte[] source = StringUtil2.QJ(key);
			byte[] result = new byte[size];
			int count = (source.Length > size) ? size : source.Length;
			SystemHelpers.CopyArray(source, 0, result, 0, count);
			return result;
		}
	}
}
