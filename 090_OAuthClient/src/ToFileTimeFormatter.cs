/*
 * Parses the attribute value as a date through StringUtil2.Ec and DateParser.E(), with the
 * optional first parameter as input format. It then formats the date with nQp("file"), the same
 * call ToDateFormatter makes with its output format. Any exception becomes a MIRORELException.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ToFileTimeFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			try
			{
				string inputFormat = null;
				if (b != null && b.Length != 0)
				{
					inputFormat = b[0];
				}
				return StringUtil2.Ec(a, DateParser.E(), inputFormat).nQp("file");
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></mirorel:info>";
		}
	}
}
