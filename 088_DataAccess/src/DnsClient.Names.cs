using System;
using System.Globalization;

namespace DataAccess
{
	internal static partial class CryptoFactory
	{
		// count zero bytes from offset: PacketBuffer3.WriteZeros (DnsClient) grows the buffer, calls i(Data, Position, count) and moves past them; SshTransport fills its packet padding with it too.
		public static void i(byte[] data, int offset, int count) { Array.Clear(data, offset, count); }
	}

	internal static partial class StringUtil2
	{
		// An integer written little-endian in size bytes: LittleEndianCodec.WriteValue, beside BigEndianCodec's J and the little-endian read gg.
		public static void S(long value, byte[] buffer, int offset, int size) { for (int i = 0; i < size; i++) { buffer[offset + i] = (byte)value; value >>= 8; } }

		// One part of an IPv4 address as its number: BuildReverseName puts the four parts in reverse before "in-addr.arpa" and gives "" (then the IPv6 form) when a part does not parse.
		public static string xT(string part) { return int.Parse(part, NumberStyles.None, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); }
	}
}
