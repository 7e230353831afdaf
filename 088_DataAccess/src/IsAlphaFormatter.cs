/*
 * Returns "true" when every character of the attribute value is a letter and there is at least
 * one, otherwise "false". The first two parameters may replace those results.
 */
using System;
namespace DataAccess {
	internal class IsAlphaFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' />" + "<input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' />" + "<output desc='The string true/false or ifalpha/ifnotalpha as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Each result string is taken by position, and a null parameters array keeps both
			// defaults.
			var ifAlpha = (parameters == null || parameters.Length <= 0) ? "true" : parameters[0];
			var ifNotAlpha = (parameters == null || parameters.Length <= 1) ? "false" : parameters[1];
			// Null or empty input counts as not alphabetic.
			if (StringUtil.IsNullOrEmpty(value)) {
	            return ifNotAlpha;
			}
			for (var i = 0; i < value.Length; i++) {
				// char.IsLetter is Unicode-aware, so "école" passes, while "abc1" or "a b" returns
				// at the first failing character.
				if (!char.IsLetter(value[i])) {
					return ifNotAlpha;
				}
			}
			return ifAlpha;
		}
	}
}
