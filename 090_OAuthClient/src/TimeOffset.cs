/*
 * Represents a signed duration as whole seconds plus a nanosecond part, both carrying the sign. It
 * gives the duration as day, hour, minute and second fields, as a TimeSpan, as a formatted string,
 * and as an ordering. The getters use C#'s truncating division and remainder, so for a negative
 * offset each field is negative or zero. Format works on the absolute values and writes a leading
 * minus.
 */
namespace OAuthClient
{
	internal sealed class TimeOffset : TimeValue
	{
		private int totalSeconds;
		private int nanoseconds;

		protected internal TimeOffset(bool negative, int days, int hours, int minutes, int seconds, int nanos) {
			// Example: 1 day, 2 h, 3 min, 4 s gives ((24+2)*60+3)*60+4 = 93784 seconds.
			this.totalSeconds = (((days * 24 + hours) * 60 + minutes) * 60 + seconds);
			this.nanoseconds = nanos;
			if (negative) {
				this.totalSeconds = -this.totalSeconds;
				this.nanoseconds = -this.nanoseconds;
			}
		}
		protected internal TimeOffset(int totalSeconds, int nanos) {
			this.totalSeconds = totalSeconds;
			this.nanoseconds = nanos;
		}
		public override int GetDays() {
			return this.totalSeconds / (24 * 60 * 60);
		}
		public override int GetHours() {
			// Example: 93784 s gives 93784/3600 = 26 hours, and 26 % 24 = 2.
			return this.totalSeconds / (60 * 60) % 24;
		}
		public override int GetMinutes() {
			return this.totalSeconds / 60 % 60;
		}
		public override int GetSeconds() {
			return this.totalSeconds % 60;
		}
		public override int GetMilliseconds() {
			return this.nanoseconds / 1000000;
		}
		public override long GetNanoseconds() {
			return (long)this.nanoseconds;
		}
		public override global::System.TimeSpan ToTimeSpan() {
			// Seconds are widened to long before being scaled to 100 ns ticks; nanoseconds below
			// 100 are truncated.
			return global::System.TimeSpan.FromTicks(this.totalSeconds * 10000000L + this.nanoseconds / 100);
		}
		public override string Format(TimeValue.FormatOptions options) {
			TextBuilder2 builder = new TextBuilder2(23);
			int days;
			int hours;
			int minutes;
			int seconds;
			int absSeconds = System.Math.Abs(this.totalSeconds);
			if (this.totalSeconds < 0) {
				builder.nwd("-");
			}
			// Bit 1 of Precision adds a day field. Without it, hours are not wrapped at 24: 93784
			// s prints "26:03:04". With it, the output is 1, PadCharacter, then "02:03:04".
			if ((options.Precision & 1) != 0) {
				days = absSeconds / 24 / 3600;
				hours = absSeconds / 3600 % 24;
				builder.nwd(days).nwd(options.PadCharacter);
			}
			else {
				days = 0;
				hours = absSeconds / 3600;
			}
			minutes = (absSeconds / 60 % 60);
			seconds = (absSeconds % 60);
			builder.nwd(hours < 10 ? "0" : "").nwd(hours).nwd(minutes < 10 ? ":0" : ":").nwd(minutes).nwd(seconds < 10 ? ":0" : ":").nwd(seconds);
			int absNanos = System.Math.Abs(this.nanoseconds);
			// The fraction is appended only when the nanosecond part is nonzero.
			if (absNanos > 0) {
				AppendFraction(builder, absNanos);
			}
			return builder.ToString();
		}
		public override int GetHashCode() {
			int seconds = this.totalSeconds;
			int nanos = this.nanoseconds;
			return seconds ^ nanos;
		}
		/// <summary>
		/// Seconds decide first and nanoseconds break ties; any other TimeValue type falls back to
		/// the base ordering.
		/// </summary>
		public override int CompareTo2(TimeValue other) {
			if (other is TimeOffset) {
				int seconds = this.totalSeconds;
				int otherSeconds = ((TimeOffset)other).totalSeconds;
				if (seconds > otherSeconds) {
					return 1;
				}
				if (seconds < otherSeconds) {
					return -1;
				}
				int diff = this.nanoseconds - ((TimeOffset)other).nanoseconds;
				if (diff > 0) {
					return 1;
				}
				if (diff < 0) {
					return -1;
				}
				return 0;
			}
			return base.CompareTo2(other);
		}
	}
}
