/*
 * Three unrelated formatters: one prints the current date and time in an optional format, one
 * strips whitespace from the attribute value, and one returns "true" or "false" by testing the
 * attribute value and one parameter with StringUtil2.cS. Each has a GetHelp descriptor and a
 * Format override that receives the attribute value and the parameter array.
 */
using System;
using System.Linq;

namespace SqlFunctions {
	internal class CurrentDateFormatter : FormatterBase2, TableLoader {

		public string GetHelp() {
			// The title embeds the lower-cased result of StringUtil2.Qx(this), so the advertised
			// name follows that call rather than a literal.
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Qx(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.vendor.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// The attribute value is ignored. Only the first parameter is used as the format, and
			// null is passed to DateValue.Format when no parameter was given.
			return DateValue.Now().Format((args != null && args.Length != 0) ? args[0] : null);
		}
	} // CurrentDateFormatter

	internal class RemoveWhitespaceFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><output desc='The string without the space.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Every run of whitespace, including tabs and line breaks, is deleted rather than
			// collapsed, so "a b\n c" becomes "abc".
			return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
		}
	} // RemoveWhitespaceFormatter


	internal class OrFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary OR of the two inputs.'/></mirorel:info>";
		}

		/// <summary>
		/// Only args[0] is read; any further parameters are ignored.
		/// </summary>
		public override String Format(String value, String[] args) {
			// Returns the binary OR of two values.  The values provided on each side must be {1,0,yes,no,true,false}.

			if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must provide at least one parameter.");
			// Any exception from StringUtil2.cS is swallowed, so a side it cannot handle counts as
			// not true and the other side is still tested.
			try {
				if (StringUtil2.cS(value, false))
					return "true";
			}
			catch (Exception) { }

			try {
				// Reached only when the attribute value did not yield true, because the first true
				// side returns at once.
				if (StringUtil2.cS(args[0], false))
					return "true";
			}
			catch (Exception) { }

			// "false" is returned both when each side tested false and when each side threw.
			return "false";
		}
	} // OrFormatter
} // SqlFunctions
