/*
 * Compares the attribute value with the first parameter as decimals and returns "true" when it is
 * strictly greater, otherwise "false". The second and third parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsGreaterFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'>" + "<ns prefix=Math             name=" + "http://www.formatters.example/formatters/math" + " />" + "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" + "<input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  />" + "<input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' />" + "<output desc='The string true/false or ifgreater/ifnotgreater as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// The comparison value is required; an empty parameter array throws a
			// ProviderException naming the formatter.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			var ifGreater = ((parameters == null || parameters.Length <= 1) ? "true" : parameters[1]);
			var ifNotGreater = ((parameters == null || parameters.Length <= 2) ? "false" : parameters[2]);
			// Both strings go through the same ParseDecimal call, with BigNumber.Default as the
			// second argument.
			var number = DecimalHelper.ParseDecimal(value, BigNumber.Default);
			var other = DecimalHelper.ParseDecimal(parameters[0], BigNumber.Default);
			string result;
			// A tie gives ifnotgreater: with parameter 5, the value 5 gives ifnotgreater and the
			// value 6 gives ifgreater.
			if (number.CompareTo(other) <= 0) {
				result = ifNotGreater;
			}else {
				result = ifGreater;
			}
			return result;
		}
	}
}
