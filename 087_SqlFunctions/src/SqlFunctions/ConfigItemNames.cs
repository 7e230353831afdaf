namespace SqlFunctions
{
	// Only files out of the build call these.
	/// <summary>
	/// ConfigItem under the names that the toolkit components' ReadOrWriteProperty/HandleConfig read it by (UdpSocketChannel,
	/// MimeParser, HttpClientCore, TransferCore, lfs220C, ...): each caller tests a name, then, when the item is no query,
	/// stores the value as text, flag or number, else answers the current value ("if (!aa.f()) { Set(aa.z()); return ""; }
	/// else return Get() + """). The indexed settings ("FormVarValue[i]", "PartsOffset[i]": GetIndex, n) read the index that ConfigItem
	/// keeps apart from the name.
	/// </summary>
	internal static class ConfigItemNames
	{
		public static bool e(this ConfigItem item, string name) { return item.Is(name); }
		public static bool Matches(this ConfigItem item, string name) { return item.Is(name); }
		public static bool NameEquals(this ConfigItem item, string name) { return item.Is(name); }
		public static bool f(this ConfigItem item) { return item.IsQuery(); }
		public static bool IsGet(this ConfigItem item) { return item.IsQuery(); }
		public static string u(this ConfigItem item) { return item.GetValue(); }
		public static string GetRawString(this ConfigItem item) { return item.GetValue(); }
		public static bool b(this ConfigItem item) { return item.GetBool(); }
		public static bool GetBoolValue(this ConfigItem item) { return item.GetBool(); }
		public static int z(this ConfigItem item) { return int.Parse(item.GetValue().Trim(), System.Globalization.CultureInfo.InvariantCulture); }
		public static int GetInt(this ConfigItem item) { return item.z(); }
		// xn: HttpClientCore's transferredDataLimit, a long.
		public static long xn(this ConfigItem item) { return long.Parse(item.GetValue().Trim(), System.Globalization.CultureInfo.InvariantCulture); }
	}

	/// <summary>PathSegmentList and ByteBuffer under the names the archive, MIME, TLS and hash components read them by:
	/// ItemAt the item at an index (s), as ArchiveExtractor casts it to its ArchiveItem; Length the bytes held (a) and
	/// GetBytes a copy of them (e), as HashComputer copies a hash value by CopyFrom(GetBytes(), Length()).</summary>
	internal static class BufferNames
	{
		public static object ItemAt(this PathSegmentList list, int index) { return list.s(index); }
		public static int Length(this ByteBuffer buffer) { return buffer.a(); }
		public static byte[] GetBytes(this ByteBuffer buffer) { return buffer.e(); }
	}
}
