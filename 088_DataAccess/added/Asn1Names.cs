namespace DataAccess
{
	/// <summary>The dotted value of an OBJECT IDENTIFIER under the short name its callers use (Y).</summary>
	internal partial class Asn1ObjectIdentifier
	{
		internal string Y { get { return OidValue; } set { OidValue = value; } }
	}

	internal static partial class StringUtil2
	{
		/// <summary>The text of a range of bytes (UTF-8).</summary>
		public static string p(byte[] a, int b, int c) { return GetUtf8String(a, b, c); }
	}
}
