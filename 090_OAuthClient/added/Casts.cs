using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>A cast of a source value to the type of a destination column (CastFactory.GetCast).</summary>
	internal interface ValueCast
	{
		object mv(object value, CastContext context);
	}

	/// <summary>
	/// The conversion settings of a replication that the casts read: the date/time text format (aoz, empty for the
	/// cast's own), the culture name of numbers (apa, empty for the invariant culture) and UTC output of dates (I).
	/// </summary>
	internal sealed partial class CastContext
	{
		internal string aoz = "";
		internal string apa = "";
		internal bool I;

		/// <summary>A copy that a statement may change without touching the caller's settings.</summary>
		public CastContext k()
		{
			return (CastContext)this.MemberwiseClone();
		}
	}

	/// <summary>Reads a value as a given .NET type, with the fallback when it is null or does not convert.</summary>
	internal sealed class ValueConverter
	{
		private static T As<T>(object value, T fallback, Func<object, T> convert)
		{
			if (value == null || value is DBNull)
			{
				return fallback;
			}
			if (value is T)
			{
				return (T)value;
			}
			try
			{
				return convert(value is string ? ((string)value).Trim() : value);
			}
			catch (FormatException)
			{
				return fallback;
			}
			catch (InvalidCastException)
			{
				return fallback;
			}
			catch (OverflowException)
			{
				return fallback;
			}
		}

		public int GetValueAsInt(object value, int fallback) { return As(value, fallback, v => Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
		public long GetValueAsLong(object value, long fallback) { return As(value, fallback, v => Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
		public byte GetValueAsByte(object value, byte fallback) { return As(value, fallback, v => Convert.ToByte(v, CultureInfo.InvariantCulture)); }
		public short GetValueAsShort(object value, short fallback) { return As(value, fallback, v => Convert.ToInt16(v, CultureInfo.InvariantCulture)); }
		public float GetValueAsFloat(object value, float fallback) { return As(value, fallback, v => Convert.ToSingle(v, CultureInfo.InvariantCulture)); }
		public double GetValueAsDouble(object value, double fallback) { return As(value, fallback, v => Convert.ToDouble(v, CultureInfo.InvariantCulture)); }
		public decimal GetValueAsDecimal(object value, decimal fallback) { return As(value, fallback, v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)); }
	}
}
