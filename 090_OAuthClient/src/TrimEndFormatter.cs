/*
 * Returns StringUtil2.Uj of the single non-null attribute value and ignores parameters; Info
 * describes trimming of trailing white space.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class TrimEndFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.Uj(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
	}
}
