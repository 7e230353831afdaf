namespace SqlFunctions
{
	public static partial class StringUtil2
	{
		/// <summary>The date-time form of a DateValue written in a log line of parameters, as the engine's values write theirs
		/// by default (SqlValue.DEFAULTDATETIMEFORMATS, like 088's QueryParameter).</summary>
		public const string DefaultDateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>A number as hexadecimal over its low bytes (two digits a byte, upper or lower case), as 090's
		/// ProviderUtilities writes the 16-bit hash of a shortened name ("X4").</summary>
		public static string oE(long value, int bytes, bool upperCase)
		{
			ulong masked = bytes >= 8 ? (ulong)value : (ulong)value & ((1UL << (bytes * 8)) - 1);
			return masked.ToString((upperCase ? "X" : "x") + (bytes * 2));
		}
	}
}
