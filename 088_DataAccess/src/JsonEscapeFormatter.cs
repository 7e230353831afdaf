/*
 * Passes the attribute value to StringUtil.JsonEscape and returns its output, ignoring all
 * parameters.
 */
using System;
namespace DataAccess {
	internal class JsonEscapeFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<output desc='A JSON-escaped version of the attribute value.'/>" + "</mirorel:info>";
		}
		/// <summary>
		/// No null or empty check happens here.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			return StringUtil.JsonEscape(value);
		}
	}
}
