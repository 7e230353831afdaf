/*
 * Fixes BCryptHmac to SHA256; the parameterless constructor uses an empty key.
 */
namespace SqlFunctions {
	internal sealed class BCryptHmacSha256 : BCryptHmac {
		public BCryptHmacSha256()
			: this((byte[])null) {
		}
		public BCryptHmacSha256(byte[] key)
			: base("SHA256", key) {
		}
	}
}
