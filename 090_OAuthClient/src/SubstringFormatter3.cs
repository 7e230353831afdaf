/*
 * Returns the part of the attribute value that starts at the index given in the first parameter,
 * optionally limited to the length in the second. Out-of-range indexes and lengths are clamped or
 * give an empty string rather than throwing.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class SubstringFormatter3 : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
			}
			if (StringUtil2.Tk(a))
			{
				return "";
			}
			int num = StringUtil2.kW(b[0], 0);
			// A negative start index is raised to 0, and a start at or past the end gives an empty
			// string.
			if (num < 0)
			{
				num = 0;
			}
			if (num >= a.Length)
			{
				return "";
			}
			int num2 = -1;
			if (b.Length > 1)
			{
				num2 = StringUtil2.kW(b[1], -1);
			}
			// A length of 0 gives an empty string, while a missing length, or -1 as the kW
			// fallback, or any negative length takes the rest of the value.
			if (num2 == 0)
			{
				return "";
			}
			if (num2 < 0)
			{
				return StringHelper.S(a, num);
			}
			// num2 becomes an end index clamped to the length: "hello" with index 3 and length 10
			// gives min(5, 13) = 5.
			num2 = Math.Min(a.Length, num + num2);
			return StringHelper.S(a, num, num2);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></mirorel:info>";
		}
	}
}
