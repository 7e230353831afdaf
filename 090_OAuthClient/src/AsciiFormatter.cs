/*
 * Provides ASCII, which returns the numeric code of the first character of the argument as text,
 * or "0" when there is no argument or it is null.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class AsciiFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length == 0 || args[0] == null)
			{
				return string.Concat((object)0);
			}
			// The value is the UTF-16 code unit of the first character only, so "A" gives "65" and
			// "é" gives "233".
			return string.Concat((object)(int)args[0][0]);
		}
	}
}
