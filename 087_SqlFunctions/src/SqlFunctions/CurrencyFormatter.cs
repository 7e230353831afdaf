/*
 * Parses the attribute value as a number and formats it with the en-US "C" currency pattern. The
 * first argument can override the number of decimal places.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class CurrencyFormatter : AttributeFormatterBase, TableLoader
	{
		#region Member Functions (3)
		public string DescribeCurrency()
		{
			return "<mirorel:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/>"
				+ "<output desc='The original value, formatted as currency.'/>"
				+ "</mirorel:info>";
		}

		public override string Format(string input, string[] args)
		{
			int digits = 2;
			if (args != null && args.Length != 0)
				digits = StringUtil2.ParseInt(args[0], 2);

			double number = StringUtil2.ParseDouble(input, 0);

			// A new culture object with user overrides off is built on each call, so changing its
			// digits affects no shared settings. A negative count keeps the culture default.
			// Example: "1234.5" with no arguments gives "$1,234.50"; a non-numeric value is
			// treated as 0.
			System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			if (digits >= 0)
				numberFormat.CurrencyDecimalDigits = digits;
			return number.ToString("C", numberFormat);
		}
		#endregion
	}
}
