/*
 * Chooses a value based on whether the attribute exists, where existing means the input is not
 * null.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class DefaultValueFormatter : FormatterBase2, TableLoader
	{
		#region Member Functions (3)
		public string DescribeDefaultValue()
		{
			return "<mirorel:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/>"
				+ "<input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/>"
				+ "<output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			// When present, the second argument replaces any existing value. An empty string
			// counts as existing.
			string result = args.Length < 2 ? input : args[1];
			// A null input returns the first argument, or "" when there are no arguments.
			// Examples: null with ("n/a") gives "n/a"; "x" with ("n/a","yes") gives "yes"; "x"
			// with ("n/a") gives "x".
			if (input == null)
			{
				if (args.Length >= 1)
				{
					return args[0];
				}
				return "";
			}
			return result;
		}
		#endregion
	}
}
