/*
 * Converts the file-time value in the attribute into a date. The date is formatted with the
 * optional output format given as the first argument.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class FromFileTimeFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeFromFileTime()
		{
			return "<mirorel:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'>"
				+ "<ns prefix='Date'           name=http://formatters.example/formatters/date />"
				+ "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' />"
				+ "<output desc='The filetime converted to a valid datetime string.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			try
			{
				// ParseFileTime receives the current time as the fallback for values it cannot
				// read.
				DateValue date = StringUtil2.ParseFileTime(input, DateValue.Now());
				// With no arguments a null format is passed, which leaves the choice of pattern to
				// DateValue.Format.
				return date.Format(args != null && args.Length != 0 ? args[0] : null);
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
