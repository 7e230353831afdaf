/*
 * Returns StringUtil2.Tx of the single non-null attribute value and ignores parameters; Info
 * describes it as URL decoding.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class UrlDecodeFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.Tx(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL decoding.'/></mirorel:info>";
		}
	}
}
