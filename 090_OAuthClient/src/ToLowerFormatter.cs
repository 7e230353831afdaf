/*
 * Passes the single non-null attribute value to StringUtil2.nx and returns its result; parameters
 * are ignored, and Info describes a lower-case conversion.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class ToLowerFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return StringUtil2.nx(a);
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A lowercase version of the attribute value.'/></mirorel:info>";
		}
	}
}
