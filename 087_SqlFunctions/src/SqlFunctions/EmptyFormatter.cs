/*
 * Replaces an empty attribute value with the first argument. A non-empty value is kept, or is
 * replaced by the second argument when one is given.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class EmptyFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeEmpty()
		{
			return "<mirorel:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='value'      desc='The value that will be used if the attribute is empty.' required='true' />"
				+ "<output desc='The result of the empty comparison.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// args must be non-null and hold at least one entry; otherwise a ProviderException
			// named after the formatter is thrown.
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");
			}
			// Examples: "" with ("none") gives "none"; "x" with ("none","set") gives "set"; "x"
			// with ("none") gives "x".
			if (input.Length > 0)
			{
				if (args.Length > 1)
				{
					return args[1];
				}
				return input;
			}
			return args[0];
		}
		#endregion
	}
}
