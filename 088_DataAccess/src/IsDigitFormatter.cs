/*
 * Returns "true" when every character of the attribute value is a digit and there is at least one,
 * otherwise "false". The first two parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsDigitFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />" + "<input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />" + "<output desc='The string true/false or ifnum/ifnotnum as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Each result string is taken by position, and a null parameters array keeps both
			// defaults.
			var ifNum = (parameters == null || parameters.Length <= 0) ? "true" : parameters[0];
			var ifNotNum = (parameters == null || parameters.Length <= 1) ? "false" : parameters[1];
			// Null or empty input counts as not numeric.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotNum;
			}
			for (var i = 0; i < value.Length; i++) {
				// char.IsDigit accepts any Unicode decimal digit, but signs and points fail, so
				// "-5" and "1.5" give the not-numeric result.
				if (!char.IsDigit(value[i])) {
					return ifNotNum;
				}
			}
			return ifNum;
		}
	}
}
