/*
 * Passes the attribute value to StringUtil2.ku with 0.0 as its second argument, takes Math.Sqrt of
 * the result and formats it with StringUtil2.TV; a negative number gives NaN.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class SquareRootFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.TV(Math.Sqrt(StringUtil2.ku(a, 0.0)));
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></mirorel:info>";
		}
	}
}
