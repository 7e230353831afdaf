namespace DataAccess
{
	// The StringUtil2 names QuicPacket calls (the callers settle them), on StringUtil2's own J, Ge and xd.
	internal static partial class StringUtil2
	{
		// QuicPacket's nonce: value written big-endian into count bytes of data at offset (J)
		public static void PutLong(long value, byte[] data, int offset, int count) { J(value, data, offset, count); }

		// QuicPacket's log of its version: the value as count big-endian bytes in hex
		public static string ToHex(long value, int count) { return xd(Ge(value, count)); }
	}
}
