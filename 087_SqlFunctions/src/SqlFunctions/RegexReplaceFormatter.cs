/*
 * Runs a multiline regex replacement on the attribute value from a start index onwards and leaves
 * the text before that index untouched.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions {
	internal class RegexReplaceFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='search'        desc='The regular expression to search with.'   required=true /><input name='replacewith'   desc='The text to replace the match with.'      required=true /><input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' /><output                     desc='The regex replaced string.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Replaces every match of the pattern found from the start index onwards.

			if (args.Length < 2) throw new ProviderException(StringUtil2.Qx(this), "You must provide both the search string and the replacement text to regexreplace.");

			if (StringUtil2.ge(value))
				return value;

			int startAt = 0;
			if (args.Length > 2) {
				startAt = StringUtil2.z(args[2], 0);
			}

			// An empty pattern, as judged by StringUtil2.ge, returns the replacement text itself
			// rather than the value.
			if (StringUtil2.ge(args[0])) return args[1];

			String head = StringHelper.SubstringRange(value, 0, startAt);
			// Splitting first keeps earlier text away from the regex: "aXbX" with pattern "X",
			// replacement "-" and start 2 gives head "aX", tail "b-", and result "aXb-".
			String tail = StringHelper.SubstringFrom(value, startAt);
			// Multiline lets ^ and $ also match at line breaks, and ^ matches at the start of
			// tail, not only at the start of the whole value.
			Regex regex = new Regex(args[0], RegexOptions.Multiline);
			tail = regex.Replace(tail, args[1]);
			return head + tail;
		}
	} // RegexReplaceFormatter
} // SqlFunctions
