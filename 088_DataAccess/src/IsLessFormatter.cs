/*
 * Compares the attribute value with the first parameter as decimals and returns "true" when it is
 * strictly less, otherwise "false". The second and third parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsLessFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'>" + "<ns prefix=Math             name=" + "http://www.formatters.example/formatters/math" + " />" + "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" + "<input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />" + "<input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />" + "<output desc='The string true/false or ifless/ifnotless as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// The comparison value is required; an empty parameter array throws a
			// ProviderException naming the formatter.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			var ifLess = ((parameters == null || parameters.Length <= 1) ? "true" : parameters[1]);
			var ifNotLess = ((parameters == null || parameters.Length <= 2) ? "false" : parameters[2]);
			// Both strings go through the same ParseDecimal call, with BigNumber.Default as the
			// second argument.
			var number = DecimalHelper.ParseDecimal(value, BigNumber.Default);
			var other = DecimalHelper.ParseDecimal(parameters[0], BigNumber.Default);
			string result;
			// A tie gives ifnotless: with parameter 5, the value 5 gives ifnotless and the value 4
			// gives ifless.
			if (number.CompareTo(other) >= 0) {
				result = ifNotLess;
			}else {
				result = ifLess;
			}
			return result;
		}
	}
}
