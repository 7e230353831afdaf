/*
 * Returns the attribute value with string.Trim(), which removes leading and trailing Unicode white
 * space; parameters are ignored.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class TrimFormatter2 : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return a.Trim();
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
	}
}
