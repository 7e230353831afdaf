/*
 * Provides static right shifts that fill with zeros, like Java's >>>, for int and long values.
 */
namespace OAuthClient {
	internal sealed class BitShift {
		public static int UnsignedShiftInt(int a, int b) { return ((int)(((uint)a) >> b)); }
		public static long UnsignedShiftLong(long a, int b) { return ((long)(((ulong)a) >> b)); }
		public BitShift() { }
	}
}
