using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ValueConverter (over SessionSettings, 090's twin of 087's ConnectionTypeConverter)
	/// <summary>
	/// Converts raw values to driver types. Strings go through the connection's type converter.
	/// Date and time values become tick counts.
	/// </summary>
	internal class ValueConverter3 : IValueConverter
	{
		/// <summary>
		/// When null, GetConverter falls back to SessionSettings.ity.
		/// </summary>
		private SessionSettings settings;
		
		public ValueConverter3() : this(null)
		{
		}
		
		public ValueConverter3(SessionSettings converter)
		{
			settings = converter;
		}
		
		public decimal GetValueAsDecimal(object value, decimal defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (decimal)GetConverter().x(value.ToString(), 7, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return Convert.ToDecimal(((SqlFunctions.DateValue)value).GetTicks());
			}
			// DateTime and TimeSpan both convert by their Ticks, so a time of day becomes a large
			// number, not hours.
			if (value is System.DateTime)
			{
				return Convert.ToDecimal(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToDecimal(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToDecimal(value);
		}
		
		public double GetValueAsDouble(object value, double defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (double)GetConverter().x(value.ToString(), 8, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return ((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return Convert.ToDouble(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToDouble(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToDouble(value);
		}
		
		public float GetValueAsFloat(object value, float defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (float)GetConverter().x(value.ToString(), 15, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return ((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return Convert.ToSingle(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToSingle(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToSingle(value);
		}
		
		public int GetValueAsInt(object value, int defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (int)GetConverter().x(value.ToString(), 11, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				// A SqlFunctions.DateValue is cast, not checked, so only the low bits of its ticks survive.
				return (int)((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return Convert.ToInt32(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToInt32(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToInt32(value);
		}
		
		public long GetValueAsLong(object value, long defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (long)GetConverter().x(value.ToString(), 12, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return ((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return Convert.ToInt64(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToInt64(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToInt64(value);
		}
		
		public short GetValueAsShort(object value, short defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (short)GetConverter().x((string)value, 10, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return (short)((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return System.Convert.ToInt16(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return System.Convert.ToInt16(((System.TimeSpan)value).Ticks);
			}
			return System.Convert.ToInt16(value);
		}
		
		public byte GetValueAsByte(object value, byte defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (byte)GetConverter().x(value.ToString(), 2, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return (byte)((SqlFunctions.DateValue)value).GetTicks();
			}
			if (value is System.DateTime)
			{
				return System.Convert.ToByte(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return System.Convert.ToByte(((System.TimeSpan)value).Ticks);
			}
			return System.Convert.ToByte(value);
		}
		
		/// <summary>
		/// A byte[] is returned as the same instance, not a copy. A single byte becomes a
		/// one-element array, and other types throw.
		/// </summary>
		public byte[] GetValueAsBinary(object value, byte[] defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is byte[])
			{
				return (byte[])value;
			}
			if (value is string)
			{
				return (byte[])GetConverter().x(value.ToString(), 1, 0);
			}
			if (value is byte)
			{
				return new byte[] {(byte) value};
			}
			throw ErrorMessages.CreateException("Function", ErrorFactory2.q("It doesn't support to convert the '{0}' to '{1}'.", new object[] {value.GetType().ToString(), "BINARY"}), new object[0]);
		}
		
		public bool GetValueAsBoolean(object value, bool defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (bool)GetConverter().x(value.ToString(), 3, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				// A SqlFunctions.DateValue is true whenever its ticks are non-zero. The DateTime and TimeSpan
				// branches below follow the same rule through Convert.ToBoolean.
				if (((SqlFunctions.DateValue)value).GetTicks() != 0)
				{
					return true;
				}
				return false;
			}
			if (value is System.DateTime)
			{
				return Convert.ToBoolean(((System.DateTime)value).Ticks);
			}
			if (value is System.TimeSpan)
			{
				return Convert.ToBoolean(((System.TimeSpan)value).Ticks);
			}
			return Convert.ToBoolean(value);
		}
		
		public SqlFunctions.DateValue GetValueAsMIRORELDateTime(object value, SqlFunctions.DateValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (SqlFunctions.DateValue)GetConverter().x((string)value, 6, 0);
			}
			if (value is SqlFunctions.DateValue)
			{
				return (SqlFunctions.DateValue)value;
			}
			// A time without a date is pinned to 1970-01-01, keeping hours through milliseconds.
			if (value is TimeValue)
			{
				TimeValue time = (TimeValue)value;
				SqlFunctions.DateValue date = new SqlFunctions.DateValue(1970, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
				date.SetTag(0);
				return date;
			}
			// Numbers are read as ticks. Convert.ToInt64 rounds float and double to the nearest
			// whole value rather than cutting off the fraction.
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				return new SqlFunctions.DateValue(GetValueAsLong(value, 0L));
			}
			if (value is System.TimeSpan)
			{
				return new SqlFunctions.DateValue(((System.TimeSpan)value).Ticks);
			}
			if (value is System.DateTime)
			{
				return new SqlFunctions.DateValue((System.DateTime)value);
			}
			throw ErrorMessages.CreateException("Function", ErrorFactory2.q("It doesn't support to convert the '{0}' to '{1}'.", new object[] {value.GetType().ToString(), "Date"}), new object[0]);
		}
		
		/// <summary>
		/// Unlike GetValueAsMIRORELDateTime, this returns SqlFunctions.DateValue and TimeValue inputs unchanged
		/// rather than forcing a time onto a date.
		/// </summary>
		public object GetValueAsDateTimeObject(object value, SqlFunctions.DateValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return GetConverter().x((string)value, 17, 0);
			}
			if ((value is SqlFunctions.DateValue) || (value is TimeValue))
			{
				return value;
			}
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				return new SqlFunctions.DateValue(GetValueAsLong(value, 0L));
			}
			if (value is System.TimeSpan)
			{
				return new SqlFunctions.DateValue(((System.TimeSpan)value).Ticks);
			}
			if (value is System.DateTime)
			{
				return new SqlFunctions.DateValue((System.DateTime)value);
			}
			throw ErrorMessages.CreateException("Function", ErrorFactory2.q("It doesn't support to convert the '{0}' to '{1}'.", new object[] {value.GetType().ToString(), "Date"}), new object[0]);
		}
		
		public string GetValueAsString(object value, string defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			return GetConverter().Dy(value);
		}
		
		/// <summary>
		/// The codes here match those each getter passes to ConvertValue; for example, 12 is the
		/// long path. Any other code formats the value to text and converts that with the scale,
		/// which is used only in this branch.
		/// </summary>
		public object GetValueAsObject(object value, int dataType, int scale, object defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			switch (dataType)
			{
				case 16:
					return GetValueAsString(value, null);
				case 12:
					return GetValueAsLong(value, 0L);
				case 11:
					return GetValueAsInt(value, 0);
				case 10:
					return GetValueAsShort(value, 0);
				case 2:
					return GetValueAsByte(value, 0);
				case 3:
					return GetValueAsBoolean(value, false);
				case 8:
					return GetValueAsDouble(value, 0);
				case 15:
					return GetValueAsFloat(value, 0);
				case 1:
					return GetValueAsBinary(value, null);
				case 6:
					return GetValueAsMIRORELDateTime(value, null);
				case 17:
					return GetValueAsDateTimeObject(value, null);
				default:
					SessionSettings converter = GetConverter();
					string text = converter.Dy(value);
					return converter.x(text, dataType, scale);
			}
		}
		
		private SessionSettings GetConverter()
		{
			if (settings != null)
			{
				return settings;
			}
			return SessionSettings.ity;
		}
	}
}
