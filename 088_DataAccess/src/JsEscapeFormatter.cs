/*
 * Escapes the attribute value for JavaScript through StringUtil.JsEscape, with one optional
 * parameter that asks for the result to be padded with quotes.
 */
using System;
namespace DataAccess {
	internal class JsEscapeFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' />" + "<output desc='A JavaScript-escaped value.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			var padwithquotes = false;
			// Only the text "true", in any case, sets quote padding, and the value, null included,
			// goes straight to StringUtil.JsEscape without a check here.
			if (parameters != null && parameters.Length != 0 && "true".Equals(parameters[0].ToLower())) {
				padwithquotes = true;
			}
			return StringUtil.JsEscape(value, padwithquotes);
		}
	}
}
