/*
 * Formatter that parses the attribute date, with an optional input format as its first parameter,
 * and returns the English weekday name. It reads a day number from iY() and maps it onto names
 * that start with Monday.
 */
namespace DataAccess{
using System;

	internal class DayOfWeekName:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			try {
				string inputdateformat = null;
				
				if (pars != null ) {
					if ( pars.Length>0 ) {
						inputdateformat = pars[0];
					}
				}

				// Subtracting one gives a Monday-based index. If iY() returns 0 the index is -1,
				// which wraps to 6, so that value maps to "Sunday".
				var dayofweek = StringUtil.k(val, DateTimeValue.U(), inputdateformat).iY() - 1;

				if ( dayofweek < 0 ) {
					dayofweek = 6;
				}
				switch ( dayofweek ) {
					case 0: 
			            return "Monday";
		            
					case 1: 
			            return "Tuesday";
					
					case 2: 
			            return "Wednesday";
					
					case 3: 
			            return "Thursday";
					
					case 4: 
			            return "Friday";
					
					case 5: 
			            return "Saturday";
					
					case 6: 
			            return "Sunday";
					
					// This throw is inside the try. It is caught below and wrapped again, so the
					// caller gets a ProviderException whose message comes from StringUtil.sw of
					// this one.
					default: 
			            throw new ProviderException( StringUtil.iH(this), "Unknown day of week.");
				}
			} 
			catch ( Exception ex) {
				throw new ProviderException( StringUtil.iH(this), StringUtil.sw(ex));
			}
		}
	}
}
