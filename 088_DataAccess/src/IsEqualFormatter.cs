/*
 * Compares the attribute value with the first parameter as decimals and returns "true" or "false",
 * or the caller's replacements given as the second and third parameters.
 */
using System;
namespace DataAccess {
	internal class IsEqualFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'>" + "<ns prefix=Math             name=" + "http://www.formatters.example/formatters/math" + " />" + "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />" + "<input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />" + "<input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />" + "<output desc='The string true/false or ifequal/ifnotequal as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// The comparison value is required; an empty parameter array throws a
			// ProviderException naming the formatter.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			var ifEqual = ((parameters == null || parameters.Length <= 1) ? "true" : parameters[1]);
			var ifNotEqual = ((parameters == null || parameters.Length <= 2) ? "false" : parameters[2]);
			// Both strings go through the same ParseDecimal call, with BigNumber.Default as the
			// second argument, so they are parsed alike before they are compared.
			var number = DecimalHelper.ParseDecimal(value, BigNumber.Default);
			var other = DecimalHelper.ParseDecimal(parameters[0], BigNumber.Default);
			string result;
			// Only CompareTo returning exactly 0 counts as equal; any other result gives
			// ifnotequal.
			if (number.CompareTo(other) != 0) {
				result = ifNotEqual;
			}else {
				result = ifEqual;
			}
			return result;
		}
	}
}
