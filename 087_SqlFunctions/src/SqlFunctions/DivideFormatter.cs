/*
 * Divides the numeric attribute value by the first argument, which defaults to 2, and returns the
 * quotient as a string.
 */
using System;

namespace SqlFunctions
{
	class DivideFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeDivide()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'>"
				+ "<ns prefix=Math             name=http://formatters.example/formatters/math />"
				+ "<input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/>"
				+ "<output desc='The results of dividing the numeric attribute value with the specified parameter value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// A non-numeric attribute value counts as 0 and an unparseable divisor as 2, so "9"
			// with no arguments gives 4.5.
			double dividend = StringUtil2.ParseDouble(input, 0);
			double divisor = 2;
			if (args != null && args.Length != 0)
			{
				divisor = StringUtil2.ParseDouble(args[0], 2);
			}
			// Double division does not throw on a zero divisor. It produces infinity or NaN, which
			// goes to DoubleToString as it is.
			return StringUtil2.DoubleToString(dividend / divisor);
		}
		#endregion
	}
}
