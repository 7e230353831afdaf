/*
 * Returns "true" when every character of the attribute value is a letter or digit and there is at
 * least one, otherwise "false". The first two parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsAlphaNumericFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' />" + "<input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' />" + "<output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Each result string is taken by position, and a null parameters array keeps both
			// defaults.
			var ifAlphaNum = (parameters == null || parameters.Length <= 0) ? "true" : parameters[0];
			var ifNotAlphaNum = (parameters == null || parameters.Length <= 1) ? "false" : parameters[1];
			// Null or empty input counts as not alphanumeric.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotAlphaNum;
			}
			for (var i = 0; i < value.Length; i++) {
				// char.IsLetterOrDigit accepts Unicode letters and digits, so "ab12" passes, while
				// "ab-12" returns at the '-'.
				if (!char.IsLetterOrDigit(value[i])) {
					return ifNotAlphaNum;
				}
			}
			return ifAlphaNum;
		}
	}
}
