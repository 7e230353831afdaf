using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// The value formats of a session (IDataSession.GetTimeFormat/GetTimeFormatAlt): the culture in which values
	/// are written as text. ity is the formatter of a connection without a session of its own.
	/// </summary>
	internal partial class SessionSettings
	{
		internal static SessionSettings ity = new SessionSettings();

		private CultureInfo culture = CultureInfo.InvariantCulture;

		/// <summary>Takes the culture in which the values are written.</summary>
		public void sj(CultureInfo value)
		{
			this.culture = value ?? CultureInfo.InvariantCulture;
		}

		/// <summary>The text of a value: numbers and dates in the culture of the formatter, a null value stays null.</summary>
		public string Dy(object value)
		{
			if (value == null || value is DBNull)
			{
				return null;
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is DateParser && this.FormatOf((DateParser)value) != null)
			{
				return this.Y(value, this.FormatOf((DateParser)value));
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is IFormattable)
			{
				return ((IFormattable)value).ToString(null, this.culture);
			}
			return value.ToString();
		}
	}
}
