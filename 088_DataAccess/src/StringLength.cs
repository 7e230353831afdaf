/*
 * Formatter that returns the length of the attribute value as text from StringUtil.ay, with null
 * counted as 0. The length is in UTF-16 code units, so a surrogate pair counts as 2.
 */
namespace DataAccess{
using System;

	internal class StringLength:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The number of characters.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return StringUtil.ay(0);
			}

			return StringUtil.ay(val.Length);
		}
	}
}
