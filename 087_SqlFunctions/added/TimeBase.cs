using System;

namespace SqlFunctions
{
	/// <summary>
	/// A time value (TimeOfDay is the one kind): its parts, its text and its order, and the
	/// factories that read or build one.
	/// </summary>
	internal abstract class TimeBase : IComparable
	{
		/// <summary>The text format of a time value; a holds the .NET format string (null: HH:mm:ss[.fff]).</summary>
		internal class TimeFormat
		{
			public object a;

			public TimeFormat(string format)
			{
				this.a = format;
			}
		}

		/// <summary>How times are read from text; O: ignore the time zone.</summary>
		internal class NetDateOptions
		{
			public bool O;
		}

		public abstract int Days();

		public abstract int Hours();

		public abstract int Minutes();

		public abstract int Seconds();

		public abstract int Milliseconds();

		public abstract long SubsecondNanoseconds();

		public abstract TimeSpan ToTimeSpan();

		public abstract string ToString2(TimeFormat format);

		// The names that the result readers and the comparers use.
		public int GetDays() { return this.Days(); }
		public int GetHours() { return this.Hours(); }
		public int GetMinutes() { return this.Minutes(); }
		public int GetSeconds() { return this.Seconds(); }
		public int GetMilliseconds() { return this.Milliseconds(); }
		public long GetFraction() { return this.SubsecondNanoseconds(); }
		public int BA(TimeBase other) { return this.CompareTo(other); }

		public virtual int CompareTo(TimeBase other)
		{
			return ToTimeSpan().CompareTo(other.ToTimeSpan());
		}

		public abstract int CompareTo(DateValue other);

		public int CompareTo(object other)
		{
			if (other is TimeBase)
			{
				return CompareTo((TimeBase)other);
			}
			if (other is DateValue)
			{
				return CompareTo((DateValue)other);
			}
			throw new ArgumentException("other");
		}

		public override bool Equals(object other)
		{
			return other is TimeBase && CompareTo((TimeBase)other) == 0;
		}

		public override int GetHashCode()
		{
			return ToTimeSpan().GetHashCode();
		}

		public override string ToString()
		{
			return ToString2(new TimeFormat(null));
		}

		/// <summary>A time from hours, minutes, seconds and milliseconds.</summary>
		public static TimeBase m(int hours, int minutes, int seconds, int milliseconds)
		{
			return new TimeOfDay(0, hours, minutes, seconds, milliseconds);
		}

		public static TimeBase FromParts(int hours, int minutes, int seconds, int milliseconds)
		{
			return m(hours, minutes, seconds, milliseconds);
		}

		/// <summary>A time from hours, minutes, seconds and microseconds.</summary>
		public static TimeBase Create(int hours, int minutes, int seconds, int microseconds)
		{
			return m(hours, minutes, seconds, microseconds / 1000);
		}

		public static TimeBase T(TimeSpan span)
		{
			return new TimeOfDay(span.Days, span.Hours, span.Minutes, span.Seconds, span.Milliseconds);
		}

		/// <summary>Reads a time written as [d.]hh:mm[:ss[.fff]] or as a date and time.</summary>
		public static TimeBase Parse(string text)
		{
			return b(text, H());
		}

		public static TimeBase b(string text, NetDateOptions options)
		{
			TimeSpan span;
			if (TimeSpan.TryParse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture, out span))
			{
				return T(span);
			}
			DateTimeOffset date = DateTimeOffset.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture);
			DateTime time = options != null && options.O ? date.DateTime : date.LocalDateTime;
			return m(time.Hour, time.Minute, time.Second, time.Millisecond);
		}

		/// <summary>The default reading options.</summary>
		public static NetDateOptions H()
		{
			return new NetDateOptions();
		}
	}
}
