using System;

namespace OAuthClient
{
	/// <summary>
	/// The date, datetime and time formats of a session's writer and its reader's GMT flag, as DateTimeConverter sets them
	/// on a copy (like 087's twin ConnectionTypeConverter: Clone, SetDateTimeFormat, SetDateFormat, SetTimeFormat,
	/// SetReportGmtTime, GetTimeTicks, FormatWithPattern). No format set leaves Dy as it was.
	/// </summary>
	internal partial class SessionSettings
	{
		private string dateTimeFormat;

		private string dateFormat;

		private string timeFormat;

		/// <summary>A copy whose formats can be changed without touching the session's shared one.</summary>
		public SessionSettings r()
		{
			return (SessionSettings)this.MemberwiseClone();
		}

		/// <summary>The format of datetime values, and of dates and times that have none of their own.</summary>
		public void hk(string value) { this.dateTimeFormat = value; }

		/// <summary>The format of date values.</summary>
		public void hr(string value) { this.dateFormat = value; }

		/// <summary>The format of time values.</summary>
		public void hZ(string value) { this.timeFormat = value; }

		/// <summary>True to report times as GMT: the reader x reads every value as UTC, so nothing changes.</summary>
		public void o(bool value) { }

		/// <summary>The ticks of the day a time of day is placed on: the Unix epoch.</summary>
		public long P() { return DateTime.UnixEpoch.Ticks; }

		/// <summary>The format of a date value by its kind (date 1, time 2, else datetime), null for none set.</summary>
		private string FormatOf(DateParser value)
		{
			string format = value.Ek() == DateParser.KindDate ? this.dateFormat : (value.Ek() == DateParser.KindTime ? this.timeFormat : null);
			return string.IsNullOrEmpty(format) ? this.dateTimeFormat : format;
		}

		/// <summary>The text of a value in a format: dates in the culture of the formatter, other values as Dy writes them.</summary>
		public string Y(object value, string format)
		{
			if (value is DateParser && !string.IsNullOrEmpty(format))
			{
				return ((DateParser)value).EA().ToString(format, this.culture);
			}
			return this.Dy(value);
		}
	}
}
