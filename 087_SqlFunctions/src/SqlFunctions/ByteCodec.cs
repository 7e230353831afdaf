/*
 * Provides static byte and string helpers: copying and clamped slicing of byte arrays, minimal
 * little-endian integer encoding, delimiter splitting, ordinal case-insensitive comparison, and
 * text encoding. GetEncoding fixes the default encoding to UTF-8, so GetBytes and DecodeString
 * give the same results as their Utf8-named counterparts. ByteBuilder takes its encoding name and
 * integer encoding from here.
 */
using SqlFunctions;
using System;
using System.Globalization;
using System.Text;

namespace SqlFunctions {
internal sealed partial class ByteCodec : CommonBase {
	/// <summary>
	/// Null input returns the shared CommonBase.EmptyBytes instance rather than a new array.
	/// </summary>
	public static byte[] CopyOf(byte[] _ref) {
		if (_ref != null) {
			return Slice(_ref, 0, _ref.Length);
		}
		return CommonBase.EmptyBytes;
	}

	/// <summary>
	/// Offset is clamped into 0..Length, count is clamped to at least 0, and the range is cut so it
	/// never passes the end. For example, length 10, offset 8 and count 5 yields 2 bytes.
	/// </summary>
	public static byte[] CopyRange(byte[] _ref, int offset, int count) {
		if (_ref == null) {
			return CommonBase.EmptyBytes;
		}
		if (offset < 0) {
			offset = 0;
		} else if (offset > _ref.Length) {
			offset = _ref.Length;
		}
		if (count < 0) {
			count = 0;
		}
		if (offset + count > _ref.Length) {
			count = _ref.Length - offset;
		}
		return Slice(_ref, offset, count);
	}

	private static byte[] Slice(byte[] arr, int offset, int length) {
		byte[] array = new byte[length];
		DictionaryAccess.CopyBytes(arr, offset, array, 0, length);
		return array;
	}

	/// <summary>
	/// Starts from the mask of the highest byte and drops each zero high byte, always keeping at
	/// least one. It then writes the remaining bytes least significant first. For example, 0x1234
	/// gives {0x34, 0x12}, 0 gives {0}, and any negative value keeps all four bytes.
	/// </summary>
	internal static byte[] ToMinimalBytes(int x) {
		int i = 4;
		uint num;
		for (num = 4278190080u; i > 1 && ((long)num & (long)((ulong)x)) == 0L; i--, num >>= 8) {
		}
		byte[] array = new byte[i];
		int num2 = 0;
		while (num2 < i) {
			array[num2] = (byte)x;
			num2++;
			x >>= 8;
		}
		return array;
	}

	/// <summary>
	/// Every character of delimiters separates pieces. With trimIt, whitespace is trimmed from each
	/// piece, and empty pieces are kept only with keepEmpties. For example, "a, ,b" split on ","
	/// with trimming gives {"a","b"}, or {"a","","b"} with keepEmpties. A trailing delimiter adds
	/// no final empty piece, and null or empty text gives an empty array.
	/// </summary>
	public static string[] Split(string text, string delimiters, bool trimIt, bool keepEmpties) {
		if (text == null || text.Length == 0) {
			return new string[0];
		}
		char[] array = text.ToCharArray();
		char[] array2 = delimiters.ToCharArray();
		ObjectList parts = new ObjectList();
		int num = 0;
		for (int i = 0; i < array.Length; i++) {
			for (int j = 0; j < array2.Length; j++) {
				if (array[i] == array2[j]) {
					int num2 = num;
					int num3 = i;
					if (trimIt) {
						while (num2 < num3 && char.IsWhiteSpace(array[num2])) {
							num2++;
						}
						while (num2 < num3 && char.IsWhiteSpace(array[num3 - 1])) {
							num3--;
						}
					}
					if (num2 != num3 || keepEmpties) {
						parts.Add(StringHelper.Substring(text, num2, num3));
					}
					num = i + 1;
					break;
				}
			}
		}
		if (num < text.Length) {
			string text2 = StringHelper.Substring(text, num);
			if (trimIt) {
				text2 = text2.Trim();
			}
			if (text2.Length > 0 || keepEmpties) {
				parts.Add(text2);
			}
		}
		return (string[])parts.ToArray(typeof(string));
	}

	public static char CharAt(TextBuilder t, int i) {
		return t.CharAt(i);
	}

	/// <summary>
	/// The second index is an end position, converted to a count for TextBuilder.Substring.
	/// </summary>
	public static string Substring(TextBuilder t, int i1, int i2) {
		return t.Substring(i1, i2 - i1);
	}

	public static string SubstringFrom(TextBuilder t, int i) {
		return Substring(t, i, t.GetLength());
	}

	public static string SubstringFrom(string s, int i) {
		return s.Substring(i);
	}

	public static bool EqualsIgnoreCase(string a, string b) {
		return CompareIgnoreCase(a, b) == 0;
	}

	public static int CompareIgnoreCase(string a, string b) {
		return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
	}

	internal static string GetString(byte[] buffer) {
		return DecodeString(buffer, 0, buffer.Length);
	}

	internal static Encoding GetEncoding() {
		return Encoding.UTF8;
	}

	internal static string DecodeString(byte[] buffer, int offset, int length) {
		return GetEncoding().GetString(buffer, offset, length);
	}

	/// <summary>
	/// Strips at most one trailing zero byte before decoding as UTF-8.
	/// </summary>
	internal static string GetCString(byte[] buffer) {
		if (buffer != null && buffer.Length != 0 && buffer[buffer.Length - 1] == 0) {
			return GetUtf8String(buffer, 0, buffer.Length - 1);
		}
		return GetUtf8String(buffer, 0, buffer.Length);
	}

	internal static string GetUtf8String(byte[] buffer, int offset, int length) {
		return Encoding.UTF8.GetString(buffer, offset, length);
	}

	internal static byte[] GetBytes(string s) {
		return GetEncoding().GetBytes(s);
	}

	internal static byte[] GetUtf8Bytes(string s) {
		return Encoding.UTF8.GetBytes(s);
	}

	/// <summary>
	/// Parses as a 32-bit int before widening to long, so eight-digit values with the top bit set
	/// come out negative; for example, "FFFFFFFF" gives -1.
	/// </summary>
	internal static long ParseHex(string s) {
		return int.Parse(s, NumberStyles.HexNumber);
	}
}
}
