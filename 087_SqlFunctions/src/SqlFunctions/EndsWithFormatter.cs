/*
 * Returns the second argument (default "true") when the attribute value ends with the first
 * argument, and the third (default "false") otherwise. The first argument is required.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class EndsWithFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeEndsWith()
		{
			return "<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='substring' desc='The string expected at the end.' required='true' />"
				+ "<input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' />"
				+ "<input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' />"
				+ "<output desc='The string true/false or iftrue/iffalse as described.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// Fewer than one argument raises a ProviderException named after the formatter.
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");
			}
			string ifTrue = args != null && args.Length > 1 ? args[1] : "true";
			string ifFalse = args != null && args.Length > 2 ? args[2] : "false";
			// String.EndsWith(string) compares case-sensitively under the current culture, so
			// "File.TXT" does not end with ".txt". Example: "report.txt" with ".txt" returns
			// ifTrue.
			if (input.EndsWith(args[0]))
			{
				return ifTrue;
			}
			return ifFalse;
		}
		#endregion
	}
}
