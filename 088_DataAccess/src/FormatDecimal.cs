/*
 * Formatter that renders the attribute value as a decimal number with a chosen count of fraction
 * digits. The count comes from the first parameter, or is 2 when there is none. The value is
 * rounded with RoundingMode.K, then formatted by a NumberFormatter built for a fixed en-US
 * culture.
 */
namespace DataAccess{
using System;
using System.Globalization;

	internal class FormatDecimal:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			int rou = 2;

			if ( pars!=null ) {
				if ( pars.Length!=0 ) {
					rou = StringUtil.Kh(pars[0], 2);
				}
			} 

			var rv = DecimalHelper.ParseDecimal(val, BigNumber.P);
			// A fixed culture keeps the separators the same on every machine, whatever its
			// regional settings.
			NumberFormatter format = NumberFormatter.n(new CultureInfo("en-US", false ));

			// A negative count skips the w, E and g calls, so the value keeps its scale and the
			// formatter's own settings apply.
			if ( rou >= 0 ) {
				format.w(rou);
				format.E(rou);
				rv = rv.g(rv.b() + rou, RoundingMode.K);
			}

			return format.a(rv);
		}
	}
}
