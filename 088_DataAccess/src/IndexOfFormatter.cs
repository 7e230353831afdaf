/*
 * Returns, as a string, the zero-based index of the first parameter within the attribute value,
 * searching from an optional start index that is clamped into range, or -1 when the text is not
 * found.
 */
using System;
namespace DataAccess {
	internal class IndexOfFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='substring' desc='The string to search for in the attribute value.' required='true' />" + "<input name='startindex' desc='The optional index at which to start the search.' default='0' />" + "<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// The search text is required; with no parameters a ProviderException is thrown.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set at least one parameter.");
			}
			var startIndex = parameters.Length > 1 ? StringUtil.ParseInt(parameters[1], 0) : 0;
			// The start is clamped into 0..Length-1. For "hello", a start of 9 becomes 4 and a
			// start of -3 becomes 0. For an empty value, Length-1 is -1, which the Max step lifts
			// back to 0.
			startIndex = Math.Min(startIndex, value.Length - 1);
			startIndex = Math.Max(startIndex, 0);
			return StringUtil.IntToString(value.IndexOf(parameters[0], startIndex));
		}
	}
}
