/*
 * Passes the attribute value through StringUtil2.CsvEscape and ignores the arguments, so every
 * escaping rule lives in that helper.
 */
using System;

namespace SqlFunctions
{
	class CsvEscapeFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeCsvEscape()
		{
			return "<mirorel:info title='[rss:attr | csvescape()]' desc='Converts the attribute value to a CSV-escaped, single-line string.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<output desc='A CSV-escaped version of the attribute value.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			return StringUtil2.CsvEscape(input);
		}
		#endregion
	}
}
