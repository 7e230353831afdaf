using System;

namespace SqlFunctions
{
	/// <summary>
	/// A time value (days, hours, minutes, seconds, milliseconds).
	/// </summary>
	/// <remarks>
	/// The value is kept as a total number of milliseconds.
	/// </remarks>
	internal sealed class TimeOfDay : TimeBase
	{
		protected internal TimeOfDay(int days, int hours, int minutes, int seconds, int milliseconds) 
		{
			// All parts are added together, so out-of-range parts carry over, for example 90
			// minutes equals 1 hour 30 minutes. The sum is int arithmetic and overflows past about
			// 24 days.
			TotalMilliseconds = (days*24*3600 + hours*3600 + minutes*60 + seconds) * 1000 + milliseconds;
		}

		/// <summary>
		/// Get the days part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.Days()"/>
		public override int Days() 
		{
			// The cast applies to TotalMilliseconds before dividing, so values beyond the int
			// range are truncated first.
			return (int) TotalMilliseconds / 24 / 3600 / 1000;
		}

		/// <summary>
		/// Get the hours part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.Hours()"/>
		public override int Hours() 
		{
			return (int) TotalMilliseconds / 3600 / 1000 % 24;
		}

		/// <summary>
		/// Get the minutes part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.Minutes()"/>
		public override int Minutes() 
		{
			// Example: 3,723,456 ms gives 3723 seconds, 62 minutes, and 62 % 60 = 2.
			return (int) (TotalMilliseconds / 60 / 1000) % 60;
		}

		/// <summary>
		/// Get the seconds part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.Seconds()"/>
		public override int Seconds() 
		{
			return (int) (TotalMilliseconds / 1000) % 60;
		}

		/// <summary>
		/// Get the milliseconds part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.Milliseconds()"/>
		public override int Milliseconds() 
		{
			return (int) TotalMilliseconds % 1000;
		}

		/// <summary>
		/// Get the nanoseconds part of this time value.
		/// </summary>
		/// <seealso cref="TimeBase.SubsecondNanoseconds()"/>
		public override long SubsecondNanoseconds() 
		{
			// Only whole milliseconds are stored, so the last six digits of the result are always
			// zero.
			return TotalMilliseconds % 1000 * 1000000;
		}

		/// <summary>
		/// Convert this time value to a TimeSpan value.
		/// </summary>
		public override TimeSpan ToTimeSpan()
		{
            return TimeSpan.FromMilliseconds((double)TotalMilliseconds);
		}

		/// <summary>
		/// Format this time value as a string with a given format.
		/// </summary>
		/// <seealso cref="TimeBase.ToString2(TimeBase.TimeFormat)"/>
		public override String ToString2(TimeFormat c) 
		{
			String s = (String) c.a;
			if ( s == null ) {
				if ( Milliseconds() == 0 ) {
					s = "HH:mm:ss";
				} else {
					s = "HH:mm:ss.fff";
				}
			}
			// One millisecond is 10,000 ticks. The time is laid onto day zero, so a value of one
			// day or more changes the date part rather than the hours shown.
			DateTime date = DateTime.FromBinary(TotalMilliseconds * 10000L);
            return date.ToString(s);
        }

		/// <summary>
		/// Compute a hash code for this time value.
		/// </summary>
		public override int GetHashCode() 
		{
			long c = TotalMilliseconds;
			// The high 32 bits are folded into the low 32 bits, the same way long.GetHashCode
			// does.
			return (int) (c ^ (c >> 32));
		}

		/// <seealso cref="TimeBase.CompareTo(TimeBase)"/>
		public override int CompareTo(TimeBase c) 
		{
			if ( c is TimeOfDay ) {
				// The comparison is reduced to -1, 0 or 1.
				long d = TotalMilliseconds - ((TimeOfDay) c).TotalMilliseconds;
				if (d > 0) return 1;
				if (d < 0) return -1;
				return 0;
			} else 
				return base.CompareTo(c);
		}

		/// <seealso cref="TimeBase.CompareTo(DateValue)"/>
		public override int CompareTo(DateValue c) 
		{
			// days is fixed at zero, so only the time-of-day parts of the DateValue take part in
			// the comparison.
			int days = 0;
			int hour = c.GetHour();
			int minute = c.GetMinute();

			int second = c.GetSecond();
			int millisecond = c.GetMillisecond();

			long tsVal = (((days*24 + hour)*60 + minute)*60 + second)*1000 + millisecond;

			if (TotalMilliseconds == tsVal)
				return 0;
			if (TotalMilliseconds > tsVal)
				return 1;
			return -1;
		}

		protected internal long TotalMilliseconds;  // total milliseconds
	}
}
