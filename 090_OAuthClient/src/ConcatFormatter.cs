/*
 * Provides CONCAT by passing every argument, in order, to StringUtil2.Lx, with an empty string as
 * Lx's first parameter.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class ConcatFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// No argument count is checked here; whatever array arrives, including an empty one,
			// goes to Lx unchanged.
			return StringUtil2.Lx("", args);
		}
	}
}
