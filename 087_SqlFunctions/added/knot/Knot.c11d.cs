namespace SqlFunctions
{
	// Written on 2026-12-14 (connect11d) for 087's out-files outside the knot's cycle; out of the build with the knot.
	internal partial class ProviderConnection2
	{
		/// <summary>The cache's data access, as CacheTableStatement runs its statement on it: pK(false) is, at the same call in
		/// 088's twin (at0yz.cs), QK(false), which 088 maps to CreateSession(forceNew), whose 087 twin is CreateTransaction
		/// (both refuse a missing CacheDriver/CacheConnection with the same messages).</summary>
		public CacheConnection pK(bool forceNew) { return this.CreateTransaction(forceNew); }
	}

	/// <summary>
	/// ConfigItem under the names that the toolkit components' ReadOrWriteProperty/HandleConfig read it by (UdpSocketChannel,
	/// MimeParser, HttpClientCore, TransferCore, lfs220C, ...): each caller tests a name, then, when the item is no query,
	/// stores the value as text, flag or number, else answers the current value ("if (!aa.f()) { Set(aa.z()); return ""; }
	/// else return Get() + """). The indexed settings ("FormVarValue[i]", "PartsOffset[i]": GetIndex, n) wait on ConfigItem
	/// keeping the index apart from the name.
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
