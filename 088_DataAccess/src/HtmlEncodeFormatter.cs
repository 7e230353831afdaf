/*
 * HTML-encodes the attribute value through StringUtil.HtmlEncode, with one optional parameter that
 * also turns on the encoding of spaces.
 */
using System;
namespace DataAccess {
	internal class HtmlEncodeFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'>" + "<ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html" + " />" + "<input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>" + "<output desc='The result of HTML encoding.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Null or empty input gives an empty string.
			if (StringUtil.IsNullOrEmpty(value)) {
				return "";
			}
			string result;
			// Only the text "true", in any letter case, turns space escaping on; "yes", "1" or a
			// missing parameter all leave it off.
			if (parameters != null && parameters.Length > 0 && parameters[0].ToLower().Equals("true")) {
				result = StringUtil.HtmlEncode(value, true);
			}else {
				result = StringUtil.HtmlEncode(value, false);
			}
			return result;
		}
	}
}
