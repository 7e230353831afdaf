using System;

namespace DataAccess
{
	/// <summary>
	/// Array copy and clock helpers (C and Copy copy a range; o is the time in milliseconds).
	/// </summary>
	internal static partial class ArrayUtil
	{
		public static void C(Array a, int b, Array c, int d, int e) { Array.Copy(a, b, c, d, e); }
		public static void Copy(Array a, int b, Array c, int d, int e) { Array.Copy(a, b, c, d, e); }
		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public static long o() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		public static long CurrentTimeMillis() { return o(); }
	}
}
