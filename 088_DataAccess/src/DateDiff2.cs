/*
 * Formatter that measures the gap between the attribute date and a second date, in a unit named by
 * the first parameter. The second date defaults to DateTimeValue.U(). The optional third parameter
 * is a parse format used for both dates; null lets parsing choose. The unit name is mapped to a
 * code from 0 (day) to 4 (millisecond), and any other name leaves -1. Any exception, from parsing
 * or from the difference, is wrapped in a ProviderException.
 */
namespace DataAccess{
using System;

	internal class DateDiff2:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name='http://www.formatters.example/formatters/date' /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			try {
				var interval = "Minute";
				string inputdateformat = null;
				var dt2 = DateTimeValue.U();
				
				if (pars != null ) {
					if (pars.Length != 0 ) {
						interval = StringUtil.II(pars[0], "Minute");
					}
					// The format at index 2 is read before the date at index 1, because parsing
					// that date uses it. For {"hour", d, f}, f is set first and then d is parsed
					// with f.
					if ( pars.Length > 2 ) {
						inputdateformat = pars[2];
					}
					if ( pars.Length > 1 ) {
						dt2 = DateTimeValue.i(pars[1], inputdateformat);
					}
				}

				// Lowercasing makes the unit match case-insensitive, so "Hour" and "HOUR" both
				// give code 1.
				interval = interval.ToLower();
				var tinterval = -1;

				if ( interval.Equals("day") ) {
					tinterval = 0;
				}
				else if ( interval.Equals("hour") ) {
					tinterval = 1;
				}
				else if ( interval.Equals("minute") ) {
					tinterval = 2;
				}
				else if ( interval.Equals("second") ) {
					tinterval = 3;
				}
				else if ( interval.Equals("millisecond") ) {
					tinterval = 4;
				}
				
				return StringUtil.ae( StringUtil.k(val, DateTimeValue.U(), inputdateformat).q(dt2, tinterval) );
			} 
			catch ( Exception ex) {
				throw new ProviderException( StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}
}
