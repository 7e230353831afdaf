/*
 * Tests whether the attribute value begins with the first parameter. It returns the second
 * parameter on a match and the third otherwise, defaulting to "true" and "false".
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class StartsWithFormatter2 : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
			}
			// With the parameters ("ab", "yes") and the value "abc", text is "yes" and text2 stays
			// "false", so "yes" is returned.
			string text = ((b != null && b.Length > 1) ? b[1] : "true");
			string text2 = ((b != null && b.Length > 2) ? b[2] : "false");
			// string.StartsWith(string) compares using the current culture, and an empty first
			// parameter always matches, so the match value is returned.
			if (!a.StartsWith(b[0]))
			{
				return text2;
			}
			return text;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
		}
	}
}
