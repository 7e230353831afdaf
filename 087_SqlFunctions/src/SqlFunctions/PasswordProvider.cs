/*
 * Keeps a password and passes it with the text to CryptoUtils, converting the text through
 * StringUtil2 helpers; it reports type "PASSWORD" and has nothing to reset.
 */
namespace SqlFunctions {
	internal sealed class PasswordProvider : EncryptionProvider {
		private readonly string password;
		public PasswordProvider(string password) {
			this.password = password;
		}
		public static PasswordProvider FromPassword(string password) {
			return new PasswordProvider(password);
		}
		public override string GetTypeName() {
			return "PASSWORD";
		}
		public override string Encrypt(string text) {
			return CryptoUtils.X(this.password, StringUtil2.QQ(text));
		}
		public override string Decrypt(string text) {
			return StringUtil2.Qh(CryptoUtils.s(this.password, text));
		}
		public override void Reset() {
		}
	}
}
