// 087's ValueConverter (SqlFunctions/ValueConverter.cs), the getters MySqlCdcResultSet calls on 090's ValueConverter
// (added/Casts.cs holds its numeric getters), as extensions of it: a text converted by 090's ColumnValueConverter in the
// place of 087's ConnectionTypeConverter, a date as 090's DateParser (087's DateValue), a time as 090's TimeValue.
using System;
using System.Globalization;

namespace OAuthClient
{
	internal static class ValueConverterValues
	{
		private static readonly ColumnValueConverter Texts = new ColumnValueConverter(null);

		// 087's ValueConverter.GetValueAsString: the value's text (invariant culture).
		public static string GetValueAsString(this ValueConverter converter, object value, string fallback)
		{
			return value == null ? fallback : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// 087's ValueConverter.GetValueAsBinary: bytes as they are, a text as base64, one byte as an array of one.
		public static byte[] l(this ValueConverter converter, object value, byte[] fallback)
		{
			if (value == null) return fallback;
			if (value is byte[]) return (byte[])value;
			if (value is string) return (byte[])Texts.ConvertValue((string)value, 1, 0);
			if (value is byte) return new byte[] { (byte)value };
			throw new MelmeTro.MIRORELException("Function", "It doesn't support to convert the '" + value.GetType() + "' to 'BINARY'.");
		}

		// 087's ValueConverter.GetValueAsBoolean: a text read as a flag, a date true when its ticks are not zero.
		public static bool GetValueAsBoolean(this ValueConverter converter, object value, bool fallback)
		{
			if (value == null) return fallback;
			if (value is string) return (bool)Texts.ConvertValue((string)value, 3, 0);
			if (value is DateParser) return ((DateParser)value).GetTicks() != 0;
			if (value is DateTime) return ((DateTime)value).Ticks != 0;
			if (value is TimeSpan) return ((TimeSpan)value).Ticks != 0;
			return Convert.ToBoolean(value);
		}

		// 087's ValueConverter.GetValueAsMIRORELDateTime: a text read as a date and time, a time on 1970-01-01, a number as ticks.
		public static DateParser GetValueAsMIRORELDateTime(this ValueConverter converter, object value, DateParser fallback)
		{
			if (value == null) return fallback;
			if (value is string) return new DateParser((DateTime)Texts.ConvertValue((string)value, 6, 0));
			if (value is DateParser) return (DateParser)value;
			if (value is TimeValue)
			{
				TimeValue time = (TimeValue)value;
				return new DateParser(1970, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
			}
			if (value is float || value is double || value is int || value is short || value is byte || value is long) return new DateParser(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (value is TimeSpan) return new DateParser(((TimeSpan)value).Ticks);
			if (value is DateTime) return new DateParser((DateTime)value);
			throw new MelmeTro.MIRORELException("Function", "It doesn't support to convert the '" + value.GetType() + "' to 'Date'.");
		}
	}

	public partial class DateParser
	{
		// 087's DateValue.GetUtcOffsetSeconds (MySqlCdcResultSet), under 090's name of it.
		public int EN() => GetOffsetSeconds();
	}
}
