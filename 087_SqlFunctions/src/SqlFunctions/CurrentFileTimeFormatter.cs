/*
 * Ignores the attribute value and the arguments. It returns the current moment from DateValue.Now,
 * formatted with the "file" specifier.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class CurrentFileTimeFormatter : FormatterBase2, TableLoader
	{

		#region Member Functions (3)
		public string DescribeCurrentFileTime()
		{
			// The title embeds the formatter name in lower case, so it follows whatever name
			// StringUtil2 reports for this class.
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<output desc='Current system file time expressed as a date and time.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			DateValue date = DateValue.Now();
			return date.Format("file");
		}
		#endregion
	}
}
