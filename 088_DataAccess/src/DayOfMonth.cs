/*
 * Formatter that parses the attribute date and returns its day of month. The optional first
 * parameter is the input format; without it, null is passed so the format is detected from the
 * text. The component comes from b() and is turned into text by StringUtil.ay.
 */
namespace DataAccess{
using System;

	internal class DayOfMonth:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			try {
				string inputdateformat = null;
				
				if (pars != null ) {
					if ( pars.Length>0 ) {
						inputdateformat = pars[0];
					}
				}

				return StringUtil.ay(StringUtil.k(val, DateTimeValue.U(), inputdateformat).b());
			} 
			catch ( Exception ex) {
				throw new ProviderException( StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}
}
