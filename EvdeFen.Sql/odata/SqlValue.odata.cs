using System;
using System.Globalization;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A value read as a number or a date (089's RangeCriteriaCombiner compares the bounds of a range so):
	/// the default for NULL or a value that does not read as one.
	/// </summary>
	public partial class SqlValue
	{
		public double GetValueAsDouble(double defaultValue)
		{
			double d;
			return TryGetNumber(out d) ? d : defaultValue;
		}

		public float GetValueAsFloat(float defaultValue)
		{
			double d;
			return TryGetNumber(out d) ? (float)d : defaultValue;
		}

		public decimal GetValueAsNumber(decimal defaultValue)
		{
			decimal m;
			if (value is decimal)
			{
				return (decimal)value;
			}
			return !IsNull() && !(value is bool) && !(value is DateTime) && decimal.TryParse(GetValueAsString(""), NumberStyles.Float, CultureInfo.InvariantCulture, out m) ? m : defaultValue;
		}

		public SqlFunctions.DateValue GetValueAsDate(SqlFunctions.DateValue defaultValue)
		{
			DateTime d;
			if (value is DateTime)
			{
				return new SqlFunctions.DateValue((DateTime)value);
			}
			return !IsNull() && DateTime.TryParse(GetValueAsString(""), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? new SqlFunctions.DateValue(d) : defaultValue;
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>
	/// A parameter value as text (089's batch writers and in-memory tables write parameter values so): the
	/// given text for null, dates with the source's date-time format and times of day with its time format
	/// (ISO 8601 when it holds none), other values in the given culture.
	/// </summary>
	public partial class SqlValue
	{
		public static string GetValueAsString(object value, string nullValue, SourceDataTimeFormats formats, CultureInfo culture)
		{
			if (value == null || value is DBNull)
			{
				return nullValue;
			}
			if (value is SqlFunctions.DateValue)
			{
				value = new DateTime(((SqlFunctions.DateValue)value).GetTicks());
			}
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				string format = formats == null ? null : formats.DateTimeFormat;
				return date.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd'T'HH:mm:ss.fff" : format, CultureInfo.InvariantCulture);
			}
			if (value is TimeSpan)
			{
				string format = formats == null ? null : formats.TimeFormat;
				return string.IsNullOrEmpty(format) ? ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture) : new DateTime(((TimeSpan)value).Ticks).ToString(format, CultureInfo.InvariantCulture);
			}
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, culture ?? CultureInfo.InvariantCulture) : value.ToString();
		}
	}
}

namespace EvdeFen.Sql
{
	/// <summary>The empty text as a value (089's batch manager writes it back for an empty-string result), as GetNullValueInstance gives NULL.</summary>
	public partial class SqlValue
	{
		public static SqlValue GetEmptyStringInstance()
		{
			return new SqlValue(SqlValueType.STRING, "");
		}
	}
}
