/*
 * Converts loosely typed values into specific .NET and library types for function evaluation. Most
 * methods return their default on null and parse strings through a CoreTypeConverter with a
 * numeric type code. They handle DateTimeValue, DateTime and TimeSpan separately, then fall back
 * to System.Convert. GetValueAsObject dispatches on the same type codes to the typed methods. The
 * converter passed at construction is used when it is not null; otherwise
 * CoreTypeConverter.Default is used.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
	internal partial class ValueConverterAdapter : IValueConverter
	{
		/// <summary>
		/// May be null; read it through GetConverter, which substitutes the default converter.
		/// </summary>
		private CoreTypeConverter converter;

		public ValueConverterAdapter()
			: this((CoreTypeConverter)null)
		{
		}

		public ValueConverterAdapter(CoreTypeConverter converter)
		{
			this.converter = converter;
		}

		/// <summary>
		/// Strings are parsed with type code 7 and scale -1, while the other methods pass scale 0.
		/// DateTime and TimeSpan become their tick counts, so one second gives 10000000m.
		/// </summary>
		public decimal GetValueAsDecimal(object value, decimal defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (decimal)this.GetConverter().ConvertTo(value.ToString(), 7, -1);
			}
			if (value is DateTimeValue)
			{
				return Convert.ToDecimal(((DateTimeValue)value).x());
			}
			if (value is DateTime)
			{
				return Convert.ToDecimal(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToDecimal(((TimeSpan)value).Ticks);
			}
			// Other values, such as bool or the integer types, go through Convert.ToDecimal, which
			// throws InvalidCastException for types it cannot convert.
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
				return (double)this.GetConverter().ConvertTo(value.ToString(), 8, 0);
			}
			if (value is DateTimeValue)
			{
				return ((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToDouble(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToDouble(((TimeSpan)value).Ticks);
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
				return (float)this.GetConverter().ConvertTo(value.ToString(), 15, 0);
			}
			if (value is DateTimeValue)
			{
				return ((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToSingle(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToSingle(((TimeSpan)value).Ticks);
			}
			return Convert.ToSingle(value);
		}

		/// <summary>
		/// Convert.ToInt32 throws OverflowException when the ticks exceed the int range. For
		/// example, a TimeSpan of 215 seconds is 2,150,000,000 ticks.
		/// </summary>
		public int GetValueAsInt(object value, int defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (int)this.GetConverter().ConvertTo(value.ToString(), 11, 0);
			}
			if (value is DateTimeValue)
			{
				return (int)((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToInt32(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToInt32(((TimeSpan)value).Ticks);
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
				return (long)this.GetConverter().ConvertTo(value.ToString(), 12, 0);
			}
			if (value is DateTimeValue)
			{
				return ((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToInt64(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToInt64(((TimeSpan)value).Ticks);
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
				return (short)this.GetConverter().ConvertTo((string)value, 10, 0);
			}
			if (value is DateTimeValue)
			{
				return (short)((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToInt16(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToInt16(((TimeSpan)value).Ticks);
			}
			return Convert.ToInt16(value);
		}

		public byte GetValueAsByte(object value, byte defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (byte)this.GetConverter().ConvertTo(value.ToString(), 2, 0);
			}
			if (value is DateTimeValue)
			{
				return (byte)((DateTimeValue)value).x();
			}
			if (value is DateTime)
			{
				return Convert.ToByte(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToByte(((TimeSpan)value).Ticks);
			}
			return Convert.ToByte(value);
		}

		/// <summary>
		/// A byte array is returned as the same instance, and a single byte is wrapped in a
		/// one-element array. Any other type apart from string throws.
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
				return (byte[])this.GetConverter().ConvertTo(value.ToString(), 1, 0);
			}
			if (value is byte)
			{
				return new byte[1] { (byte)value };
			}
			throw ErrorFactory3.Y("Function", ErrorFactory3.E("It doesn't support to convert the '{0}' to '{1}'.", value.GetType().ToString(), "BINARY"), Array.Empty<object>());
		}

		/// <summary>
		/// A DateTimeValue counts as true when its x() is nonzero. DateTime and TimeSpan are true
		/// when their ticks are nonzero, so DateTime.MinValue gives false.
		/// </summary>
		public bool GetValueAsBoolean(object value, bool defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (bool)this.GetConverter().ConvertTo(value.ToString(), 3, 0);
			}
			if (value is DateTimeValue)
			{
				if (((DateTimeValue)value).x() != 0L)
				{
					return true;
				}
				return false;
			}
			if (value is DateTime)
			{
				return Convert.ToBoolean(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToBoolean(((TimeSpan)value).Ticks);
			}
			return Convert.ToBoolean(value);
		}

		public DateTimeValue GetValueAsMIRORELDateTime(object value, DateTimeValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (DateTimeValue)this.GetConverter().ConvertTo((string)value, 6, 0);
			}
			if (value is DateTimeValue)
			{
				return (DateTimeValue)value;
			}
			if (value is TimeValue)
			{
				TimeValue time = (TimeValue)value;
				// Places the time of day on 1970-01-01.
				DateTimeValue result = new DateTimeValue(1970, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
				result.ic(0);
				return result;
			}
			// Numbers go through GetValueAsLong, so a double 2.5 rounds to 2 and 3.5 to 4 (Convert
			// rounds half to even). Decimal is not in this list and reaches the exception.
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				return new DateTimeValue(this.GetValueAsLong(value, 0L));
			}
			if (value is TimeSpan)
			{
				return new DateTimeValue(((TimeSpan)value).Ticks);
			}
			if (value is DateTime)
			{
				return new DateTimeValue((DateTime)value);
			}
			throw ErrorFactory3.Y("Function", ErrorFactory3.E("It doesn't support to convert the '{0}' to '{1}'.", value.GetType().ToString(), "Date"), Array.Empty<object>());
		}

		/// <summary>
		/// A DateTimeValue is rebuilt into a new instance rather than returned. Any other value is
		/// turned into text with ToString and parsed by ParseDate.
		/// </summary>
		public DateTimeValue GetValueAsDateTimeCopy(object value, DateTimeValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is DateTimeValue)
			{
				DateTimeValue date = (DateTimeValue)value;
				return new DateTimeValue(date.J(), date.f(), date.b());
			}
			return this.GetConverter().ParseDate(value.ToString());
		}

		public object GetValueAsDateObject(object value, DateTimeValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				// Code 17 asks the converter for a date object rather than the DateTimeValue that
				// code 6 yields.
				return this.GetConverter().ConvertTo((string)value, 17, 0);
			}
			// Unlike GetValueAsMIRORELDateTime, a TimeValue is returned unchanged rather than being
			// moved onto a date.
			if (value is DateTimeValue || value is TimeValue)
			{
				return value;
			}
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				return new DateTimeValue(this.GetValueAsLong(value, 0L));
			}
			if (value is TimeSpan)
			{
				return new DateTimeValue(((TimeSpan)value).Ticks);
			}
			if (value is DateTime)
			{
				return new DateTimeValue((DateTime)value);
			}
			throw ErrorFactory3.Y("Function", ErrorFactory3.E("It doesn't support to convert the '{0}' to '{1}'.", value.GetType().ToString(), "Date"), Array.Empty<object>());
		}

		/// <summary>
		/// Reads the first three GUID fields from a 16-byte array in big-endian order, unlike
		/// Guid(byte[]), which reads them little-endian. The last 8 bytes are copied as they are. A
		/// byte array of any other length falls through to the exception.
		/// </summary>
		public Guid GetValueAsGuid(object value)
		{
			if (value is byte[] && ((byte[])value).Length == 16)
			{
				byte[] bytes = (byte[])value;
				// The masks and the uint shift keep the high byte's top bit, so bytes 12 34 56 78
				// give 0x12345678, and bytes starting at 0x80 give a negative int.
				int first = (int)((uint)bytes[0] << 24 & 0xFF000000u) | ((int)bytes[1] << 16 & 0xFF0000) | ((int)bytes[2] << 8 & 0xFF00) | (bytes[3] & 0xFF);
				// The (short) casts keep the bits, so bytes FF FF become -1, which Guid accepts as
				// the same field value.
				int second = (int)((uint)bytes[4] << 8 & 0xFF00u) | (bytes[5] & 0xFF);
				int third = (int)((uint)bytes[6] << 8 & 0xFF00u) | (bytes[7] & 0xFF);
				byte[] tail = new byte[8];
				Array.Copy(bytes, 8, tail, 0, 8);
				return new Guid(first, (short)second, (short)third, tail);
			}
			if (value is string)
			{
				// Guid(string) throws FormatException for text that is not a GUID.
				return new Guid((string)value);
			}
			throw ErrorFactory3.Y("Function", ErrorFactory3.E("It doesn't support to convert the '{0}' to '{1}'.", value.GetType().ToString(), "Guid"), Array.Empty<object>());
		}

		/// <summary>
		/// Every non-null value, including strings, is passed through FormatForOutput.
		/// </summary>
		public string GetValueAsString(object value, string defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			return this.GetConverter().FormatForOutput(value);
		}

		/// <summary>
		/// Because null returns early, the zero defaults passed below are never used. Scale matters
		/// only in the default branch.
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
				return this.GetValueAsString(value, null);
			case 12:
				return this.GetValueAsLong(value, 0L);
			case 11:
				return this.GetValueAsInt(value, 0);
			case 10:
				return this.GetValueAsShort(value, 0);
			case 2:
				return this.GetValueAsByte(value, 0);
			case 3:
				return this.GetValueAsBoolean(value, false);
			case 8:
				return this.GetValueAsDouble(value, 0.0);
			case 15:
				return this.GetValueAsFloat(value, 0f);
			case 1:
				return this.GetValueAsBinary(value, null);
			case 6:
				return this.GetValueAsMIRORELDateTime(value, null);
			case 17:
				return this.GetValueAsDateObject(value, null);
			default:
			{
				// Codes with no case here, such as 7, are formatted to text and then parsed back
				// with the requested type and scale.
				CoreTypeConverter typeConverter = this.GetConverter();
				string text = typeConverter.FormatForOutput(value);
				return typeConverter.ConvertTo(text, dataType, scale);
			}
			}
		}

		private CoreTypeConverter GetConverter()
		{
			if (this.converter != null)
			{
				return this.converter;
			}
			return CoreTypeConverter.Default;
		}
	}
}
