/*
 * Fixes BCryptHmac to SHA384; the parameterless constructor uses an empty key.
 */
namespace SqlFunctions {
	internal sealed class BCryptHmacSha384 : BCryptHmac {
		public BCryptHmacSha384()
			: this((byte[])null) {
		}
		public BCryptHmacSha384(byte[] key)
			: base("SHA384", key) {
		}
	}
}
