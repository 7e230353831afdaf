/*
 * Wraps each whole-word, case-insensitive occurrence of a keyword in the attribute value in a span
 * with a background colour.
 */
using System;
using System.Text.RegularExpressions;
namespace DataAccess {
	internal class KeywordHighlighter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'>" + "<ns prefix=HTML             name=" + "http://www.formatters.example/formatters/html" + " />" + "<input name='keyword' desc='The keyword to highlight.' required='true'/>" + "<output desc='The highlighted HTML string.' />" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// The keyword is required; an empty parameter array throws a ProviderException.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			// An empty or null keyword leaves the value untouched.
			if (StringUtil.IsNullOrEmpty(parameters[0])) {
				return value;
			}
			// Each match is replaced by the keyword as passed rather than as found, so "Cat" in
			// the value is shown as the highlighted "cat" when "cat" is the keyword.
			var str = "<span style='background-color:#FFFF00'>" + parameters[0] + "</span>";
			// The keyword is regex-escaped and bounded by \b, so "cat" matches in "the Cat sat"
			// but not in "category".
			var pattern = "\\b" + StringUtil.EscapeRegex(parameters[0]) + "\\b";
			return Regex.Replace(value, pattern, str, RegexOptions.IgnoreCase);
		}
	}
}
