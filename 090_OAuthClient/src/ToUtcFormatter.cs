/*
 * Parses the attribute value as a date and formats it through W with true as the second argument.
 * Like ToDateFormatter, it takes the first parameter as the output format and the second as the
 * input format, which goes to StringUtil2.Ec with DateParser.E(). Any exception is rewrapped as a
 * MIRORELException.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ToUtcFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			try
			{
				string inputFormat = null;
				string text = null;
				if (b != null)
				{
					if (b.Length != 0)
					{
						text = b[0];
					}
					if (b.Length > 1)
					{
						inputFormat = b[1];
					}
					// When StringUtil2.Tk(text) is true, the output format takes the input
					// format's value, so one pattern is used for both reading and writing.
					if (StringUtil2.Tk(text))
					{
						text = inputFormat;
					}
				}
				// UtcNowFormatter makes the same W(format, true) call, but directly on
				// DateParser.E().
				return StringUtil2.Ec(a, DateParser.E(), inputFormat).W(text, true);
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></mirorel:info>";
		}
	}
}
