/*
 * Compares the attribute value with the first argument. It returns the second argument (default
 * "true") on a match and the third (default "false") otherwise.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class EqualsFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeEquals()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='value' desc='The string to compare with the attribute value.' required='true' />"
				+ "<input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' />"
				+ "<input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' />"
				+ "<output desc='The string true/false or equals/notequals as described.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			string ifTrue = "true";
			string ifFalse = "false";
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
			// String.Equals(string) is an exact ordinal comparison, so case and surrounding
			// whitespace matter: "Yes" does not equal "yes". Example: "ok" with ("ok","1","0")
			// returns "1".
			if (input.Equals(args[0]))
			{
				return ifTrue;
			}
			return ifFalse;
		}
		#endregion
	}
}
