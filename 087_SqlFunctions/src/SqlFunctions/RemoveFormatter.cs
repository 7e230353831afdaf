/*
 * Deletes a run of characters from the attribute value at a zero-based index, clamping the count
 * to the characters available.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlFunctions {
	internal class RemoveFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Deletes characters from the attribute value; begins at the
			//  zero-based indexposition specified by the first parameter.

			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");

			if (StringUtil2.ge(value)) return "";

			// A negative start is raised to 0.
			int start = Math.Max(StringUtil2.z(args[0], 0), 0);

			// A start at or beyond the end leaves the value unchanged rather than throwing.
			if (start >= value.Length) return value;

			int count = ((args.Length > 1) ? StringUtil2.z(args[1], value.Length) : value.Length);
			if (count <= 0) return value;

			// The count is clamped to what remains. On "abcdef", start 2 with count 3 gives "abf",
			// and start 2 with count 100 gives "ab".
			return value.Remove(start, Math.Min(count, value.Length - start));

		}
	} // RemoveFormatter
} // SqlFunctions
