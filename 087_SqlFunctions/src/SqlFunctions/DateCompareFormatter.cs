/*
 * Compares the date in the attribute value with a second date, taken from the first argument or
 * from the current time. It returns the signed comparison result as a string. The optional second
 * argument is the input format for both dates, and errors become ProviderExceptions.
 */
using System;

namespace SqlFunctions
{
	class DateCompareFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDateCompare()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/>"
				+ "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
				+ "<output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				DateValue other = DateValue.Now();
				string inputFormat = null;
				if (args != null)
				{
					// The format is read before args[0] because parsing args[0] depends on it.
					if (args.Length > 1)
						inputFormat = args[1];
					// An empty or missing first argument keeps the current time as the comparison
					// date.
					if (args.Length != 0 && !StringUtil2.IsNullOrEmpty(args[0]))
						other = DateValue.ParseFormat(args[0], inputFormat);
				}
				// The parameter date is on the left, so the sign is negative when the input date is
				// the later one.
				return StringUtil2.IntToString(other.CompareTo(StringUtil2.ParseDate(input, DateValue.Now(), inputFormat)));
			}
			catch (System.Exception ex)
			{
				// The attribute value is parsed with the current time as a fallback, but args[0]
				// goes to ParseFormat without one. Either way, any exception is rethrown as a
				// ProviderException with its original message.
				throw new ProviderException(StringUtil2.GetFormatterName(this), StringUtil2.GetExceptionMessage(ex));
			}
		}
		#endregion
	}
}
