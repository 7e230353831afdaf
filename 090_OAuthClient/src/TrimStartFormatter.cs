/*
 * Returns StringUtil2.UV of the single non-null attribute value and ignores parameters; Info
 * describes trimming of leading white space.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class TrimStartFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.UV(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
		}
	}
}
