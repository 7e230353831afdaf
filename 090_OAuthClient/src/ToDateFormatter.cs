/*
 * Parses the attribute value as a date and writes it in an output format. The first parameter is
 * the output format and the second the input format; the input format goes to StringUtil2.Ec along
 * with DateParser.E(), and the output format goes to nQp on Ec's result. Any exception is
 * rewrapped as a MIRORELException.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ToDateFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			try
			{
				string text = null;
				string text2 = null;
				if (b != null)
				{
					if (b.Length != 0)
					{
						text = b[0];
					}
					if (b.Length > 1)
					{
						text2 = b[1];
					}
					// When StringUtil2.Tk(text) is true, the output format takes the input
					// format's value, so one pattern serves for both reading and writing.
					if (StringUtil2.Tk(text))
					{
						text = text2;
					}
				}
				// text2 stays null when no second parameter is given.
				return StringUtil2.Ec(a, DateParser.E(), text2).nQp(text);
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></mirorel:info>";
		}
	}
}
