/*
 * Formatter that parses the attribute value as a decimal, with BigNumber.P as ParseDecimal's
 * second argument, and rounds it with g, passing its own b() and RoundingMode.Q. FormatDecimal
 * turns the result into text.
 */
namespace DataAccess{
using System;

	internal class Floor:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			var number = DecimalHelper.ParseDecimal(val, BigNumber.P);
			return DecimalHelper.FormatDecimal(number.g(number.b(), RoundingMode.Q));
		}
	}
}
