/*
 * Finds the first zero-based position of a substring in the attribute value, optionally from a
 * start index that is clamped into the string.
 */
using System;
using System.Linq;

namespace SqlFunctions {
	internal class IndexOfFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Returns the lowest zero-based index at which the substring is
			//  found in the attribute value.

			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");
			// The start index is the result of StringUtil2.z on the second parameter, or 0 when
			// only the substring was given.
			int startIndex = (args.Length > 1) ? StringUtil2.z(args[1], 0) : 0;
			// Keep the start index within the string
			startIndex = System.Math.Min(startIndex, value.Length - 1);
			// The lower clamp runs after the upper one, so an empty value (Length - 1 = -1) still
			// ends with start 0. Example: "hello" searching "l" from 10 clamps to 4 and yields -1;
			// from 3 it yields 3.
			startIndex = System.Math.Max(startIndex, 0);

			// A -1 from IndexOf goes to StringUtil2.gN unchanged.
			return StringUtil2.gN(value.IndexOf(args[0], startIndex));
		}
	} // IndexOfFormatter
} // SqlFunctions
