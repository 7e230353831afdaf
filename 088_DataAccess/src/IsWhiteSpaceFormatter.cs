/*
 * Returns "true" when the attribute value has at least one character and all of its characters are
 * white space, otherwise "false". The first two parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsWhiteSpaceFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' />" + "<input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' />" + "<output desc='The string true/false or ifspace/ifnotspace as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Each result string is taken by position, and a null parameters array keeps both
			// defaults.
			var ifSpace = (parameters == null || parameters.Length <= 0) ? "true" : parameters[0];
			var ifNotSpace = (parameters == null || parameters.Length <= 1) ? "false" : parameters[1];
			// Null or empty input counts as not white space.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotSpace;
			}
			for (var i = 0; i < value.Length; i++) {
				// char.IsWhiteSpace also accepts tabs and line breaks, so " \t\n" passes, while "
				// a " returns at the 'a'.
				if (!char.IsWhiteSpace(value[i])) {
					return ifNotSpace;
				}
			}
			return ifSpace;
		}
	}
}
