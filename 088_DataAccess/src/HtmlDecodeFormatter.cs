/*
 * Turns HTML-encoded attribute text back into plain text through StringUtil.HtmlDecode and ignores
 * any parameters.
 */
namespace DataAccess {
	internal class HtmlDecodeFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'>" + "<ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html" + " />" + "<output desc='The result of HTML decoding.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Null input becomes an empty string here, so this formatter never returns null for
			// it.
			if (StringUtil.IsNullOrEmpty(value)) {
				return "";
			}
			string result = StringUtil.HtmlDecode(value);
			return result;
		}
	}
}
