/*
 * Parses the attribute value as a date, using the first argument as an optional input format. It
 * returns the day of the year as a decimal string, which its description puts between 1 and 366.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DayOfYearFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDayOfYear()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='The number representation of the day of the year.' />"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				string inputFormat = null;
				if (args != null && args.Length != 0)
					inputFormat = args[0];
				// An unparseable value falls back to the current time, so the result is then
				// today's day of the year rather than an error.
				return StringUtil2.IntToString(StringUtil2.ParseDate(input, DateValue.Now(), inputFormat).GetDayOfYear());
			}
			catch (System.Exception ex)
			{
				// Every exception, whatever its type, is rewrapped as a ProviderException named
				// after the formatter and keeps its original message.
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
		}
		#endregion
	}
}
