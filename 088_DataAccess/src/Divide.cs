/*
 * Formatter that divides the attribute value by the first parameter, or by 2 when there is none.
 * The value is parsed with BigNumber.P as ParseDecimal's second argument. The quotient comes from
 * Y with 10 and RoundingMode.K, and FormatDecimal turns it into text.
 */
namespace DataAccess{
using System;
	
	internal class Divide:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			var rv = DecimalHelper.ParseDecimal(val, BigNumber.P);

			var den = BigNumber.Df(2L);

			if ( pars!=null && pars.Length != 0  ) {
				// The current divisor, 2, is passed as ParseDecimal's second argument, the same
				// role BigNumber.P plays when parsing the value.
				den = DecimalHelper.ParseDecimal(pars[0], den);
			}
		
			return DecimalHelper.FormatDecimal( rv.Y(den,10, RoundingMode.K));
		}
	}
}
