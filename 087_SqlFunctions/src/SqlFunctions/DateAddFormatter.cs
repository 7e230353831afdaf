/*
 * Parses the attribute value as a date, shifts it by a signed number of one chosen unit, and
 * formats the result. The optional arguments are the interval name, the amount, the output format
 * and the input format. Every failure, including an unknown interval, surfaces as a
 * ProviderException carrying the formatter name.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DateAddFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDateAdd()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/>"
				+ "<input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/>"
				+ "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='String representation of the modified date and time.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				string interval	= "Minute";
				int amount		= 1;
				string outputFormat	= null;
				string inputFormat	= null;
				if (args != null) 
				{
					if (args.Length != 0)
						interval = StringUtil2.ValueOrDefault(args[0], "Minute");
					if (args.Length > 1)
						amount = StringUtil2.ParseInt(args[1], 1);
					if (args.Length > 2)
						outputFormat = args[2];
					if (args.Length > 3)
						inputFormat = args[3];
					// With no output format, the input format is reused, so a date read with a
					// custom pattern is written back in that pattern. When args is null, both
					// formats stay null.
					if (StringUtil2.IsNullOrEmpty(outputFormat))
						outputFormat = inputFormat;
				}
				// If the value cannot be parsed, the current time becomes the base date.
				DateValue date = StringUtil2.ParseDate(input, DateValue.Now(), inputFormat);
				// Lower-casing makes the interval name case-insensitive, so "Day" and "DAY" both
				// match "day".
				interval = interval.ToLower();
				// The results of the Add calls are not assigned, so these branches rely on
				// DateValue changing date itself. Example: ("day","-3") moves the date three days
				// back.
				if (interval.Equals("year"))
					date.AddYears(amount);
				else if (interval.Equals("month"))
					date.AddMonths(amount);
				else if (interval.Equals("day"))
					date.AddDays(amount);
				else if (interval.Equals("hour"))
					date.AddHours(amount);
				else if (interval.Equals("minute"))
					date.AddMinutes(amount);
				else if (interval.Equals("second"))
					date.AddSeconds(amount);
				else if (interval.Equals("millisecond"))
					date.AddMilliseconds(amount);
				else
					throw new ProviderException(StringUtil2.GetFormatterName(this), "Wrong interval specified.");

				return date.Format(outputFormat);
			}
			catch (System.Exception ex)
			{
				// This catch also receives the ProviderException for a wrong interval, so that
				// message is wrapped again under the same formatter name.
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
		}
		#endregion
	}
}
