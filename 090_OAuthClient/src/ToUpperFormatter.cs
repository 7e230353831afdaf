/*
 * Passes the single non-null attribute value to StringUtil2.nZ and returns its result; parameters
 * are ignored, and Info describes an upper-case conversion.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class ToUpperFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.nZ(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An uppercase version of the attribute value.'/></mirorel:info>";
		}
	}
}
