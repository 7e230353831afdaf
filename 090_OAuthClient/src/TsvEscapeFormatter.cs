/*
 * Returns StringUtil2.Ik of the single non-null attribute value and ignores parameters; Info
 * describes a TSV-escaped, single-line result.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class TsvEscapeFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.Ik(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | tsvescape()]' desc='Converts the attribute value to a TSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A TSV-escaped version of the attribute value.'/></mirorel:info>";
		}
	}
}
