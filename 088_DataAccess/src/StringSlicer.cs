/*
 * String helpers for splitting on a set of delimiter characters, taking substrings by start and
 * end index, comparing without regard to case, and encoding strings to bytes by charset name. The
 * class inherits CommonConstants to reach its shared static fields.
 */
namespace DataAccess
{
 using System.Text;

internal partial class StringSlicer : CommonConstants
{

	internal static string Utf8Charset = "UTF-8";
	internal static string DefaultCharset = CommonConstants.EmptyString;
	internal static string AsciiCharset = "US-ASCII";
	internal static string Latin1Charset = "ISO-8859-1";
	internal static string Iso2022JpCharset = "ISO-2022-JP";
	internal static string ShiftJisCharset = "SJIS";
	internal static string FallbackCharset = DefaultCharset;
	internal static string ProtocolCharset = AsciiCharset;
	/// <summary>
	/// Static fields initialize in textual order, so Latin1Charset is already set when these bytes
	/// are encoded.
	/// </summary>
	internal static byte[] BeginCertificateBytes = GetLatin1Bytes("-----BEGIN CERTIFICATE-----");
	internal static byte[] EndCertificateBytes = GetLatin1Bytes("-----END CERTIFICATE-----");

	public static string OrEmpty(string a)
	{
		if (a != null)
		{
			return a;
		}
		return CommonConstants.EmptyString;
	}

	/// <summary>
	/// Splits a on any character of d; e trims whitespace off each piece and g keeps empty pieces.
	/// With ",", "a,,b" gives "a","b", or "a","","b" when g is true. The piece after the last
	/// delimiter skips the trimming step and is added only when it is non-empty, so "a," never
	/// yields a trailing empty piece. A null d with a non-empty a throws NullReferenceException.
	/// </summary>
	public static string[] SplitCore(string a, string d, bool e, bool g)
	{
		if (a == null || a.Length == 0)
		{
			return new string[0];
		}
		char[] j = a.ToCharArray();
		char[] k = d.ToCharArray();
	ObjectList l = new ObjectList();
		int m = 0;
		for (int n = 0; n < j.Length; n++)
		{
			for (int p = 0; p < k.Length; p++)
			{
				if (j[n] == k[p])
				{
					int r = m;
					int t = n;
					if (e)
					{
						while (r < t && char.IsWhiteSpace(j[r]))
						{
							r++;
						}
						while (r < t && char.IsWhiteSpace(j[t - 1]))
						{
							t--;
						}
					}
					if (r != t || g)
					{
						l.Add(Range(a, r, t));
					}
					m = n + 1;
					break;
				}
			}
		}
		if (m < a.Length)
		{
			l.Add(TailOf(a, m));
		}
		return (string[]) l.ToArray(typeof(string));
	}

	public static string[] SplitTrimmed(string a, string d, bool e)
	{
		return SplitCore(a, d, e, false);
	}

	public static string[] Split(string a, string d)
	{
		return SplitTrimmed(a, d, false);
	}

	public static string SliceText(TextBuffer a, int d, int e)
	{
		return a.Substring(d, e - d);
	}

	public static string SliceTextFrom(TextBuffer a, int d)
	{
		return SliceText(a, d, a.GetLength());
	}

	public static string TailOf(string a, int d)
	{
		return a.Substring(d);
	}

	/// <summary>
	/// The end index is exclusive: Range("hello", 1, 3) gives "el".
	/// </summary>
	public static string Range(string a, int d, int e)
	{
		return a.Substring(d, e - d);
	}

	public static bool EqualsIgnoreCase(string a, string d)
	{
		return CompareIgnoreCase(a, d) == 0;
	}

	public static int CompareIgnoreCase(string a, string d)
	{
		// The comparison is ordinal, so culture rules play no part.
		return string.Compare(a, d, System.StringComparison.OrdinalIgnoreCase);
	}

	internal static Encoding GetDefaultEncoding()
	{
	// Code page 0 asks for the runtime's default encoding, which can differ between platforms.
	Encoding encFile = Encoding.GetEncoding(0);
		return encFile;
	}

	internal static byte[] GetBytesWithCharset(string a, string d)
	{
		// A null or empty charset name falls back to the default encoding; an unknown name throws
		// from Encoding.GetEncoding.
		if (d == null || d.Length == 0)
		{
			return GetBytes2(a);
		}
		return Encoding.GetEncoding(d).GetBytes(a);
	}

	internal static byte[] GetBytes2(string a)
	{
	Encoding encFile = GetDefaultEncoding();
		return encFile.GetBytes(a);
	}

	internal static byte[] GetLatin1Bytes(string a)
	{
		return GetBytesWithCharset(a, Latin1Charset);
	}

}

}
