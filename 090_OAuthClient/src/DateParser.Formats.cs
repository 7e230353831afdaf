using System;
using System.Globalization;

namespace OAuthClient
{
	public partial class DateParser
	{
		/// <summary>
		/// A date read with the given formats, as TypeDetector reads a column's texts (its only caller; TimeValue's
		/// ParseWithFormats in common.cs reads times the same way): the first format that the text matches exactly in the
		/// culture (a format may also name a number's form, as TypeDetector's unixFormats list them: UNIX seconds, UNIXMILIS milliseconds, TICKS .NET ticks, FILETICKS a file time; UNIX_17, which nothing explains, matches no text); when none matches, a strict reading
		/// refuses the text (FormatException), else the text is read in the culture's usual forms. The five flags that the
		/// caller passes as constants (false, true, true, true, true) are told by no caller or twin; they change nothing.
		/// </summary>
		public static DateParser Y(string text, string[] formats, bool flag1, bool flag2, bool flag3, CultureInfo culture, bool flag4, bool flag5, bool strict)
		{
			CultureInfo reading = culture ?? CultureInfo.InvariantCulture;
			if (formats != null)
			{
				foreach (string format in formats)
				{
					long number;
					bool whole = long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
					if (StringUtil2.kC(format, "UNIX") || StringUtil2.kC(format, "UNIXMILIS"))
					{
						if (whole)
						{
							return u(text.Trim(), format);
						}
						continue;
					}
					if (StringUtil2.kC(format, "TICKS") || StringUtil2.kC(format, "FILETICKS"))
					{
						if (whole)
						{
							return StringUtil2.kC(format, "TICKS") ? new DateParser(number) : u(text.Trim(), "FILE");
						}
						continue;
					}
					DateTime t;
					if (DateTime.TryParseExact(text.Trim(), ToNetPattern(format), reading, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
					{
						return new DateParser(t);
					}
				}
			}
			if (strict && formats != null && formats.Length > 0)
			{
				throw new FormatException("The text '" + text + "' matches none of the date formats.");
			}
			return new DateParser(DateTime.Parse(text.Trim(), reading, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
		}
	}
}
