/*
 * Provides CONCAT's sibling CONTAINS on top of a shared ContainsFormatter2. The text to search is
 * passed as the formatted value, and the text to find plus the literals "1" and "0" are passed as
 * arguments.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class ContainsFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		private static ContainsFormatter2 containsFormatter = new ContainsFormatter2();

		public string Info()
		{
			return "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// Exactly two arguments are accepted, and the search text comes first, which is the
			// opposite of CHARINDEX's order.
			if (args.Length != 2)
			{
				throw SqlErrors.Y(StringUtil2.Iq(this), "Two parameters are required.", System.Array.Empty<object>());
			}
			return ContainsFormatter.containsFormatter.Format(args[0], new string[]{args[1], "1", "0"});
		}
	}
}
