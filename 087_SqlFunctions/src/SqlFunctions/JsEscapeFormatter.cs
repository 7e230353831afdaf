/*
 * Escapes the attribute value through StringUtil2.cT, optionally asking it to pad with quotes.
 */
using System;

namespace SqlFunctions {
	internal class JsEscapeFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' /><output desc='A JavaScript-escaped value.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			bool padWithQuotes = false;
			// Only a first parameter equal to "true", ignoring case, turns padding on. Any other
			// text, or no parameter, leaves it false.
			if ((args != null) && (args.Length > 0) && ("true".Equals(args[0].ToLower()))) {
				padWithQuotes = true;
			}

			return StringUtil2.cT(value, padWithQuotes);
		}
	}
}
