/*
 * Parses the attribute value as a date, using the first argument as an optional input format. It
 * returns the English weekday name.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DayOfWeekFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDayOfWeek()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The day of the week.' />"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				string inputFormat = null;
				if (args != null && args.Length != 0)
					inputFormat = args[0];
				// The shift treats 0 as Sunday and 1 as Monday. Subtracting 1 and wrapping -1 to 6
				// gives a Monday-first index: 0 becomes 6 ("Sunday"), 1 becomes 0 ("Monday"), 3
				// becomes 2 ("Wednesday").
				int day = StringUtil2.ParseDate(input, DateValue.Now(), inputFormat).GetDayOfWeek() - 1;
				if (day < 0)
					day = 6;
				switch (day)
				{
					case 0:
						return "Monday";
					case 1:
						return "Tuesday";
					case 2:
						return "Wednesday";
					case 3:
						return "Thursday";
					case 4:
						return "Friday";
					case 5:
						return "Saturday";
					case 6:
						return "Sunday";
				}
				// This is reached only for an index above 6 after the shift. The catch below
				// rewraps this exception too, so callers see a ProviderException either way.
				throw new ProviderException(StringUtil2.GetFormatterName(this), "Unknown day of week.");
			}
			catch (System.Exception ex)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
		}
		#endregion
	}
}
