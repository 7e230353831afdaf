/*
 * Formats the current date and time from DateTimeValue.U(), with an optional format argument that
 * is passed to XOr.
 */
namespace DataAccess {
	internal class CurrentDateFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Zero or one argument is allowed; more than one is rejected.
			if (args.Length > 1) {
				throw ErrorFactory.U("current_date",
				            "You must set one parameter.");
			}
			// With no argument the format "G" is used, so CURRENT_DATE() and CURRENT_DATE('G')
			// give the same text; one argument such as "d" is passed through unchanged.
			return DateTimeValue.U().XOr(args != null && args.Length != 0 ? args[0] : "G");
		}
	}
}
