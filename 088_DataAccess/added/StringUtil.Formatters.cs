using System.Globalization;

namespace DataAccess
{
	// StringUtil's helpers under the names of the formatters of dao230b.cs.
	internal static partial class StringUtil
	{
		/// <summary>The text split on any of the separator characters; with trim, parts trimmed and empty ones dropped (the split formatters; the engine's StringUtil2.Split).</summary>
		public static string[] Split(string text, bool trim, string separators) { return SqlFunctions.StringUtil2.Split(text, trim, separators); }

		/// <summary>Two paths combined (pathcombine's local paths: CombinePath).</summary>
		public static string AbsolutePath(string path1, string path2) { return CombinePath(path1, path2); }

		/// <summary>The value PSV-escaped on one line: backslash, '|', CR and LF escaped with a backslash (psvescape, as its twins in 087 and 090 escape it: StringUtil2.Qc).</summary>
		public static string ASCIIEncode(string text) { return SqlFunctions.StringUtil2.Qc(text); }

		/// <summary>A whole number as text (ay).</summary>
		public static string ToString(int value) { return ay(value); }

		/// <summary>A number as text (aJ).</summary>
		public static string ToString(double value) { return aJ(value); }

		// A formatter's name in its documentation, a case-sensitive
		// equality, a number with a fallback, an integer test.
		public static string Id(object formatter) { return iH(formatter); }
		public static bool IsEqual(string a, string b) { return string.Equals(a, b); }
		public static double ToDouble(string text, double fallback) { double value; return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback; }
		public static bool IsInteger(string text) { return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _); }
	}
}
