/*
 * Returns DateParser.E().W with the optional first parameter as the format and true as the second
 * argument. The attribute value is not read, yet SingleValueFormatterBase still requires exactly
 * one, which may be null.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class UtcNowFormatter : SingleValueFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return DateParser.E().W((b != null && b.Length != 0) ? b[0] : null, true);
		}

		public string Info()
		{
			// Unlike the other Info methods, this one lower-cases the name from Iq for the title.
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></mirorel:info>";
		}
	}
}
