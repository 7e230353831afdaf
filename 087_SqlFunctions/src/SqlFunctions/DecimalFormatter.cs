/*
 * Parses the attribute value as a number and formats it with the en-US "N" pattern. The output has
 * group separators and a chosen number of decimal places, 2 by default.
 */
using System;
using System.Globalization;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DecimalFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDecimal()
		{
			return "<mirorel:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/>"
				+ "<output desc='The original value formated as decimal.'/>"
				+ "</mirorel:info>";
		}

		public override string Format(string input, string[] args)
		{
			int digits = 2;
			if (args != null && args.Length != 0)
				digits = StringUtil2.ParseInt(args[0], 2);

			double number = StringUtil2.ParseDouble(input, 0);

			// A new culture object is built on each call, so setting NumberDecimalDigits stays
			// local to it. Example: "1234.567" with count 1 gives "1,234.6"; a non-numeric value
			// is treated as 0.
			NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
			if (digits >= 0)
				numberFormat.NumberDecimalDigits = digits;
			return number.ToString("N", numberFormat);
		}
		#endregion
	}
}
