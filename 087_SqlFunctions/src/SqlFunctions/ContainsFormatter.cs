/*
 * Tests whether the attribute value contains the first argument. It returns "true"/"false", or the
 * replacements given as the second and third arguments. At least one argument is required.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class ContainsFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeContains()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='value' desc='The string to find from the attribute value.' required='true' />"
				+ "<input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  />"
				+ "<input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' />"
				+ "<output desc='The string true/false or ifcontains/ifnotcontains as described.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			string ifTrue	= "true";
			string ifFalse	= "false";
			// args must be non-null and hold at least one entry; otherwise a ProviderException
			// named after the formatter is thrown.
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");
			}
			if (args.Length > 1)
			{
				ifTrue = args[1];
			}
			if (args.Length > 2)
			{
				ifFalse = args[2];
			}
			// String.IndexOf(string) compares case-sensitively under the current culture. An empty
			// args[0] is found at index 0, so it returns ifTrue.
			if (input.IndexOf(args[0]) < 0)
			{
				return ifFalse;
			}
			return ifTrue;
		}
		#endregion
	}
}
