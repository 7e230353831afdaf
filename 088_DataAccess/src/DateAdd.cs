using System;

namespace DataAccess
{
	internal class DateAdd : FormatterBase, IFormatter // datetimeadd
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFunctionName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=\"http://www.formatlib.example/formatters/date\" /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			try
			{
				string interval = "Minute";
				int amount = 1;
				string outputFormat = null;
				string inputFormat = null;
				if (args != null)
				{
					if (args.Length != 0)
					{
						// An empty interval argument also falls back to Minute.
						interval = StringUtil.DefaultIfEmpty(args[0], "Minute");
					}
					if (args.Length > 1)
					{
						// A non-numeric amount becomes 1, and a negative amount moves the date
						// backwards.
						amount = StringUtil.ParseInt(args[1], 1);
					}
					if (args.Length > 2)
					{
						outputFormat = args[2];
					}
					if (args.Length > 3)
					{
						inputFormat = args[3];
					}
					// With no output format, the input format is reused so the result is written
					// in the shape it was read; both can still be null.
					if (StringUtil.IsNullOrEmpty(outputFormat))
					{
						outputFormat = inputFormat;
					}
				}
				// The input format, when given, steers parsing, and the current time is supplied
				// as the fallback date.
				DateTimeValue date = StringUtil.ParseDateTime(value, DateTimeValue.Now(), inputFormat);
				// Lower-casing makes the interval match case-insensitive; e.g. "Day" and "DAY"
				// both select AddDays.
				interval = interval.ToLower();
				if (interval.Equals("year"))
				{
					date.AddYears(amount);
				}
				else if (interval.Equals("month"))
				{
					date.AddMonths(amount);
				}
				else if (interval.Equals("day"))
				{
					date.AddDays(amount);
				}
				else if (interval.Equals("hour"))
				{
					date.AddHours(amount);
				}
				else if (interval.Equals("minute"))
				{
					date.AddMinutes(amount);
				}
				else if (interval.Equals("second"))
				{
					date.AddSeconds(amount);
				}
				else
				{
					// Any interval other than the seven names raises ProviderException here, and
					// the catch below wraps it again with the same function name.
					if (!interval.Equals("millisecond"))
					{
						throw new ProviderException(StringUtil.GetFunctionName(this), "Wrong interval specified.");
					}
					date.AddMilliseconds(amount);
				}
				return date.Format(outputFormat);
			}
			catch (Exception ex)
			{
				throw new ProviderException(StringUtil.GetFunctionName(this), StringUtil.GetMessage(ex));
			}
		}
	}
}
