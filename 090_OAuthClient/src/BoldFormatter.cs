/*
 * Wraps the attribute value in <b> tags without escaping it, so markup already in the value, such
 * as other HTML formatters' output, passes through unchanged.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class BoldFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return "<b>" + a + "</b>";
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in bold typeface.' /></mirorel:info>";
		}
	}
}
