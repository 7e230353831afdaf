namespace DataAccess
{
	// The helpers' names that ProfileManager calls, one line each over their own members.

	internal partial class TempFile
	{
		/// <summary>The path as given (ProfileManager loads me.cfg and partner.cfg by it).</summary>
		public string GetPath() { return path; }

		/// <summary>Whether the path is a folder (the data directory must be one), as Pt.</summary>
		public bool IsDirectory() { return Pt(); }

		/// <summary>Whether the path is absolute (a relative certificate store is tried under the data directory too).</summary>
		public bool IsAbsolute() { return System.IO.Path.IsPathRooted(path); }

		public static char GetSeparatorChar() { return PE(); }
	}

	internal static partial class DictionaryUtil
	{
		/// <summary>A setting stored under its key (a profile's settings table).</summary>
		public static void Put(System.Collections.IDictionary table, object key, object value) { h(table, key, value); }
	}

	internal static partial class StringUtil2
	{
		/// <summary>Whether two texts are the same (the partner "self").</summary>
		public static bool AreEqual(string a, string b) { return string.Equals(a, b); }
	}

	internal partial class TextBuffer2
	{
		public string ToText() { return S(); }
	}

	internal partial class HexCodec
	{
		/// <summary>The data to encode (g), the format (Lf: ProfileManager's 3, URL, as its comment tells: "%20", "%2a") and
		/// the encoded data (D), as ProfileManager's EncodePartnerDirectory calls them; its SetFormat(2) between them is the
		/// encode action (LD's 2), which HexCodec.Instance.cs's SetFormat, taken there for the format, does not run.</summary>
		public void SetInput(byte[] data) { g(data); }

		public void SetMode(int format) { Lf(format); }

		public byte[] Encode() { return D(); }
	}
}
