/*
 * Wraps the attribute value in <i> tags without escaping it, so markup already in the value, such
 * as other HTML formatters' output, passes through unchanged.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class ItalicFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return "<i>" + a + "</i>";
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></mirorel:info>";
		}
	}
}
