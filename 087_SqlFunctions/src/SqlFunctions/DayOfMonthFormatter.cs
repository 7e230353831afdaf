/*
 * Parses the attribute value as a date, using the first argument as an optional input format. It
 * returns the day of the month as a decimal string.
 */
using System;

namespace SqlFunctions
{
	class DayOfMonthFormatter : AttributeFormatterBase, TableLoader
	{
		public string DescribeDayOfMonth()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The number representation of the day of the month.'/>"
				+ "</mirorel:info>";
		}

		#region Member Functions (3)

		public override string Format(string input, string[] args)
		{
			try
			{
				string inputFormat = null;
				if (args != null && args.Length != 0)
					inputFormat = args[0];
				// An unparseable value falls back to the current time, so today's day is returned
				// instead of an error.
				return StringUtil2.IntToString(StringUtil2.ParseDate(input, DateValue.Now(), inputFormat).GetDay());
			}
			catch (System.Exception ex)
			{
				// Every other exception is rewrapped as a ProviderException named after the
				// formatter and keeps its original message.
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
			
		}
		#endregion
	}
}
