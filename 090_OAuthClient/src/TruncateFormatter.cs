/*
 * Cuts the attribute value to the character count given in the first parameter; a missing
 * parameter throws MIRORELException.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class TruncateFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		internal static char[] CharBuffer;

		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
			}
			// 1 is the fallback passed to kW. A negative count leaves the value whole, and "hello"
			// with 3 passes the length check and is cut with StringHelper.S(a, 0, 3).
			int num = StringUtil2.kW(b[0], 1);
			if (num >= 0 && a.Length > num)
			{
				a = StringHelper.S(a, 0, num);
			}
			return a;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></mirorel:info>";
		}
	}
}
