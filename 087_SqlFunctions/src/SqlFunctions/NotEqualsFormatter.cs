/*
 * Compares the attribute value with the first parameter and returns one of two caller-chosen
 * strings, "true" and "false" by default.
 */
using System;

namespace SqlFunctions {
	internal class NotEqualsFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Compares the attribute value with the first parameter value.
			//  Returns true (or notequals) if they are not equal and
			//  false (or equals) if they are.

			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set at least one parameter.");

			// The second and third parameters replace the strings returned for unequal and equal.
			// They are positional, so setting the equal result also needs the unequal one.
			String ifNotEqual = (args != null && args.Length > 1) ? args[1] : "true";
			String ifEqual = (args != null && args.Length > 2) ? args[2] : "false";

			// string.Equals is ordinal and case-sensitive, so "abc" against "ABC" returns
			// ifNotEqual.
			if (!value.Equals(args[0])) return ifNotEqual;
			return ifEqual;
		}
	} // NotEqualsFormatter
} // SqlFunctions
