/*
 * Formatter that parses the attribute date and returns its day of year, read by ic() and turned
 * into text by StringUtil.ay. The optional first parameter is the input format; without it, null
 * is passed so the format is detected from the text.
 */
namespace DataAccess{
using System;

	internal class DayOfYear:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			try {
				string inputdateformat = null;
				
				if (pars != null ) {
					if ( pars.Length>0 ) {
						inputdateformat = pars[0];
					}
				}

				return StringUtil.ay(StringUtil.k(val, DateTimeValue.U(), inputdateformat).ic());
			} 
			catch ( Exception ex) {
				throw new ProviderException( StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}
}
