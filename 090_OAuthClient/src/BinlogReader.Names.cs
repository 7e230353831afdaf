namespace OAuthClient
{
	/// <summary>
	/// What src/BinlogReader.cs (a MySQL binary log read event by event, like 087's BinlogEventReader) calls: its
	/// table map events by table id (KeyValueMap: N reads, default when absent, S writes), a JSON column's bytes as text
	/// in a character set (StringDecoder.E, 087's LittleEndianReader.DecodeString), and a FLOAT or DOUBLE column's
	/// little-endian value (ByteReader2.V and A, 087's ToSingle and ToDouble).
	/// </summary>
	internal class KeyValueMap<TKey, TValue> : VariableDictionary<TKey, TValue>
	{
	}

	internal static partial class StringDecoder
	{
		public static string E(byte[] bytes, int offset, int length, string charset)
		{
			return StringUtil2.EJ(bytes, offset, length, charset);
		}
	}

	internal abstract partial class ByteReader2
	{
		public static float V(byte[] bytes, int offset)
		{
			return System.BitConverter.Int32BitsToSingle(s(bytes, offset));
		}

		public static double A(byte[] bytes, int offset)
		{
			return System.BitConverter.Int64BitsToDouble(r(bytes, offset));
		}
	}
}
