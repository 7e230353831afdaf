/*
 * Fixes BCryptHmac to SHA512; the parameterless constructor uses an empty key.
 */
namespace SqlFunctions {
	internal sealed class BCryptHmacSha512 : BCryptHmac {
		public BCryptHmacSha512()
			: this((byte[])null) {
		}
		public BCryptHmacSha512(byte[] key)
			: base("SHA512", key) {
		}
	}
}
