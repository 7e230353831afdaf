/*
 * Static parsers that turn string values into an int, a long, a bool or an RFC1123 date string.
 * Null gives 0 or false for the numeric and boolean parsers. Unparseable input raises
 * MIRORELException with code "mirorel:StrFormat" and the raw value in the message.
 */
using System;

namespace MelmeTro {
	public class MIRORELUtils {
		public static int GetAsInt(String value) {
			if (value == null) {
				return 0;
			}
			try {
				// Whitespace is trimmed first, so " 42 " parses to 42; parsing follows the current
				// culture.
				return int.Parse(value.Trim());
			} catch (Exception ex) {
				// Any parse failure, including overflow, becomes an MIRORELException with code
				// "mirorel:StrFormat".
				throw new MIRORELException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
			}
		}

		public static long GetAsLong(String value) {
			if (value == null) {
				return 0;
			}
			try {
				// Values outside the long range fail here and are reported as a format error like
				// any other.
				return long.Parse(value.Trim());
			} catch (Exception ex) {
				throw new MIRORELException("mirorel:StrFormat", "Error parsing long value [" + value + "]");
			}
		}

		public static Boolean GetAsBool(String value) {
			if (value == null) {
				return false;
			}
			value = value.Trim();
			// Only six forms are accepted and word matching ignores case, so "YES" is true while
			// "y" or "2" throw.
			if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
				return true;
			} else if (
			    value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
				return false;
			} else {
				throw new MIRORELException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
			}
		}

		public static String GetAsDate(String value) {
			if (value == null) {
				value = "";
			}
			try {
				// Input without an offset is taken as UTC, and input with an offset is converted
				// to UTC.
				DateTime d = DateTime.Parse(value, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
				// The "r" pattern emits RFC1123 text ending in "GMT".
				return d.ToString("r");
			} catch (Exception e) {
				throw new MIRORELException("mirorel:StrFormat", "Error parsing date value [" + value + "]");
			}
		}
	}
}
