/*
 * Checks whether the attribute value, read as a decimal, lies within the inclusive range set by
 * the first two parameters. It returns "true" or "false", or the caller's replacements given as
 * the third and fourth parameters.
 */
using System;
namespace DataAccess {
	internal class IsBetweenFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'>" + "<ns prefix=Math             name=" + "http://www.formatters.example/formatters/math" + " />" + "<input name='lowvalue' desc='The lower bound of the range to check.' required='true' />" + "<input name='highvalue' desc='The higher bound of the range to check.' required='true' />" + "<input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />" + "<input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />" + "<output desc='The string true/false or ifbetween/ifnotbetween as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Both bounds are required; fewer than two parameters throws a ProviderException
			// before anything is parsed.
			if (parameters.Length < 2) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set two parameters.");
			}
			var ifBetween = ((parameters == null || parameters.Length <= 2) ? "true" : parameters[2]);
			var ifNotBetween = ((parameters == null || parameters.Length <= 3) ? "false" : parameters[3]);
			// The value and both bounds go through the same ParseDecimal call, with
			// BigNumber.Default as the second argument, so all three are handled alike before
			// CompareTo.
			var number = DecimalHelper.ParseDecimal(value, BigNumber.Default);
			var low = DecimalHelper.ParseDecimal(parameters[0], BigNumber.Default);
			var high = DecimalHelper.ParseDecimal(parameters[1], BigNumber.Default);
			string result;
			// Both ends are inclusive: with bounds 1 and 10, the values 1 and 10 give ifbetween,
			// while 0.5 and 10.01 give ifnotbetween. A low bound above the high bound leaves no
			// value in range, so every value gives ifnotbetween.
			if (number.CompareTo(low) < 0 || number.CompareTo(high) > 0) {
				result = ifNotBetween;
			}else {
				result = ifBetween;
			}
			return result;
		}
	}
}
