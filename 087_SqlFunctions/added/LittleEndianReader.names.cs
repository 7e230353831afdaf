namespace SqlFunctions
{
	// The names that the binlog reader (BinlogEventReader) uses for the byte-order helpers: the
	// event header fields are little-endian, the packed DECIMAL digit groups big-endian.
	internal abstract partial class LittleEndianReader
	{
		public static int V(byte[] b, int c) { return ToUInt8(b, c); }

		public static int s(byte[] b, int c) { return ToUInt16(b, c); }

		public static int r(byte[] b, int c) { return ToInt32(b, c); }

		public static long K(byte[] b, int c) { return ToInt64(b, c); }

		public static float F(byte[] b, int c) { return ToSingle(b, c); }

		public static double X(byte[] b, int c) { return ToDouble(b, c); }

		public static int Y(byte[] b, int c) { return ToUInt16BigEndian(b, c); }

		public static int w(byte[] b, int c) { return ToInt24BigEndian(b, c); }

		public static int C(byte[] b, int c) { return ToInt32BigEndian(b, c); }
	}
}
