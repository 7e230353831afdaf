/*
 * Returns the largest whole number not greater than the numeric attribute value, as a string.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class FloorFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFloor()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'>"
				+ "<ns prefix=Math             name=http://formatters.example/formatters/math />"
				+ "<output desc='The largest integer greater than or equal to the specified attribute value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// A non-numeric value counts as 0. Math.Floor rounds toward negative infinity, so
			// "2.7" gives 2 and "-2.3" gives -3. The result stays a double when passed to
			// DoubleToString.
			double number = StringUtil2.ParseDouble(input, 0);
			return StringUtil2.DoubleToString(System.Math.Floor(number));
		}
		#endregion
	}
}
