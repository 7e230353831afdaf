namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the current datetime value.
	/// </summary>
	internal class CurrentDateFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string "
				+ "/><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long "
				+ "date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time "
				+ "pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file "
				+ "time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The current date/time.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length > 1) {
				throw LocalizedMessages.CreateException("current_date", "You must set one parameter.", System.Array.Empty<object>());
			}
			return DateValue.Now().Format(((strParams != null) && (strParams.Length != 0)) ? strParams[0] : "G");
		}
	}
}
