/*
 * Inserts the second parameter into the attribute value at the index given by the first, clamping
 * that index to the value's bounds.
 */
using System;
namespace DataAccess {
	internal class InsertFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />" + "<input name='string' desc='The string to insert into the original value.' required='true' />" + "<output desc='The updated string.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Both the index and the text to insert are required.
			if (parameters.Length < 2) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "Not enough arguments.");
			}
			var index = StringUtil.ParseInt(parameters[0], 0);
			// Clamping keeps the index within 0..Length, so for "abc" an index of 10 appends the
			// text and an index of -2 puts it in front.
			index = Math.Max(index, 0);
			index = Math.Min(index, value.Length);
			var insertion = parameters[1];
			return StringSlicer.Slice(value, 0, index) + insertion + StringSlicer.Slice(value, index);
		}
	}
}
