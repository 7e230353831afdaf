using System.Globalization;

namespace DataAccess
{
	internal partial class CoreTypeConverter
	{
		/// <summary>
		/// Whose dates a converter reads (SetDateMode): Connection and Default take a bare date as UTC when UTC dates are on
		/// (ParseDateTimeCore), Database and Source do not; the members its callers name, as 087's twin DateHandling
		/// (Legacy, Source, Local) sorts its converters.
		/// </summary>
		public enum DateMode
		{
			Default,
			Connection,
			Database,
			Source
		}
	}

	internal partial class DateTimeValue
	{
		/// <summary>A parser instance (the current time), as 087's DateValue.GetCurrent before ParseAnyFormat.</summary>
		public static DateTimeValue Y() { return new DateTimeValue(); }

		/// <summary>A text read with the preferred formats (UNIX, UNIXMILIS, TICKS, ... or .NET patterns), else with the
		/// fallbacks: the engine's DateValue.ParseAnyFormat (087's readable twin), arguments in its order.</summary>
		public DateTimeValue x(string value, string[] formats, bool forceLocal, bool adjust, bool throwEx, CultureInfo culture, bool onlyFormat, bool strict)
		{
			return From(SqlFunctions.DateValue.GetCurrent().ParseAnyFormat(value, formats, forceLocal, adjust, throwEx, culture, onlyFormat, strict));
		}

		/// <summary>A text read by the fallback parsers: the engine's DateValue.ParseWithFallbacks.</summary>
		public DateTimeValue a(string value, bool forceLocal, CultureInfo culture)
		{
			return From(SqlFunctions.DateValue.GetCurrent().ParseWithFallbacks(value, forceLocal, culture));
		}

		/// <summary>Milliseconds since the Unix epoch, local when asked: the engine's DateValue.FromUnixMilliseconds.</summary>
		public static DateTimeValue x(long milliseconds, bool forceLocal)
		{
			return From(SqlFunctions.DateValue.FromUnixMilliseconds(milliseconds, forceLocal));
		}

		private static DateTimeValue From(SqlFunctions.DateValue date)
		{
			return date == null ? null : new DateTimeValue(date.GetDateTime());
		}
	}

	internal static partial class StringUtil
	{
		/// <summary>A byte read in the culture, the default for an empty text (CoreTypeConverter.ParseByte; 087's StringUtil2.m).</summary>
		public static byte J(string text, byte defaultValue, CultureInfo culture) { return SqlFunctions.StringUtil2.m(text, defaultValue, culture); }
	}
}

namespace DataAccess
{
	internal partial class ValueConverterAdapter
	{
		/// <summary>The engine's IValueConverter (EvdeFen.Sql, shared with 087) takes and gives its DateValue, where 088's copy
		/// of the interface named DateTimeValue: the same conversion, the values carried over as their .NET times.</summary>
		SqlFunctions.DateValue EvdeFen.Sql.IValueConverter.GetValueAsMIRORELDateTime(object value, SqlFunctions.DateValue defaultValue)
		{
			DateTimeValue result = GetValueAsMIRORELDateTime(value, defaultValue == null ? null : new DateTimeValue(defaultValue.GetDateTime()));
			return result == null ? null : new SqlFunctions.DateValue(result.iN());
		}
	}
}
