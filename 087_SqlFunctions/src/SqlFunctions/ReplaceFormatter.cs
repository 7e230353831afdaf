/*
 * Three string formatters: literal replacement of a search string that may be given as a
 * hexadecimal character code, last-occurrence search from a clamped start index, and right
 * justification with a fill character. The replacement itself is done by StringUtil2.oT.
 */
using System;
using System.Linq;

namespace SqlFunctions {
	internal class ReplaceFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Replaces occurrences of search in the source string with replace

			if (args.Length < 2) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");

			if (StringUtil2.ge(value))
				return value;

			// Hex mode is on only when the third parameter equals "true", ignoring case.
			if ((args.Length > 2) && ("true".Equals(args[2].ToLower()))) {
				// This overwrites args[0] in the caller's array, so the caller sees the decoded
				// character afterwards.
				args[0] = HexToChar(args[0]);
			}

			// An empty search string returns the replacement text itself instead of the value.
			if (StringUtil2.ge(args[0])) return args[1];

			value = StringUtil2.oT(value, args[0], args[1]);

			return value;
		}

		private String HexToChar(String hex) {
			// The hex text is read in base 16 and turned into one UTF-16 character, so "41" gives
			// 65, which is "A". Text that is not hex makes Convert.ToInt32 throw FormatException.
			return System.Convert.ToChar(System.Convert.ToInt32(hex, 16)).ToString();
		}
	} //ReplaceFormatter


	internal class ReverseIndexOfFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			
			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");
			// Without a second parameter, the search starts at the last character, so the whole
			// value is searched.
			int startIndex = ((args.Length > 1) ? StringUtil2.z(args[1], value.Length - 1) : value.Length - 1);
			// Keep the start index within the string
			startIndex = Math.Min(startIndex, value.Length - 1);
			// LastIndexOf only matches text ending at or before the start index, so "abcabc"
			// searching "bc" from 3 returns 1, not 4.
			startIndex = Math.Max(startIndex, 0);

			return StringUtil2.gN(value.LastIndexOf(args[0], startIndex));
		}
	} // ReverseIndexOfFormatter

	internal class RightJustifyFormatter : AttributeFormatterBase, TableLoader {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// returns the right-justified attribute value in a string of length
			//  specified by the second parameter. Padding is done using the
			//  fillchar specified by the first parameter.
			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");

			char fillChar = ' ';

			// Only the first character of the second parameter is used for padding; an empty
			// parameter keeps the space.
			if (args.Length > 1 && args[1].Length > 0) fillChar = args[1][0];
			int width = StringUtil2.z(args[0], 0);
			// The sign of width picks the side: positive pads on the left, negative on the right.
			// "42" with width 5 and fill '0' gives "00042"; width -5 gives "42000".
			int l = Math.Abs(width);
			if (value.Length < l) {
				int m = l - value.Length;
				String padding = "";
				for (int i = 0; i < m; i++) {
					padding += fillChar.ToString();
				}
				if (width < 0)
					return value + padding;
				else
					return padding + value;
			}
			// A value already at least as long as the width is returned unchanged and never
			// truncated.
			return value;
		}
	} // RightJustifyFormatter
}
