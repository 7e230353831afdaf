namespace SqlFunctions {
	using System;
	using System.Data.Common;

	/// <summary>
	/// Returns the specified datetime value for the specified year, month, and day.
	/// </summary>
	internal class DateFromPartsFunction : FunctionBase, TableLoader {

		/// <summary>
		/// Returns the XML description of the method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string Describe() {
			return "<mirorel:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified "
				+ "year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The "
				+ "integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' "
				+ "req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime "
				+ "expression for the specified year, month, and day.' xs:type='datetime'/></mirorel:info>";
		}

		/// <summary>
		/// Evaluates the method with the specified arguments.
		/// </summary>
		/// <param name="strParams">The method arguments.</param>
		/// <returns>The datetime value for the specified year, month, and day.</returns>
		public override string Invoke(string[] strParams) {
			if (strParams.Length != 3) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "You must set three parameters.", System.Array.Empty<object>());
			}
			int year;
			try {
				year = Int32.Parse(strParams[0]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Year is not a valid value.", System.Array.Empty<object>());
			}
			int month;
			try {
				month = Int32.Parse(strParams[1]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Month is not a valid value.", System.Array.Empty<object>());
			}
			int day;
			try {
				day = Int32.Parse(strParams[2]);
			}
			catch (Exception) {
				throw LocalizedMessages.CreateException(StringUtil2.GetFunctionName(this), "Day is not a valid value.", System.Array.Empty<object>());
			}
			return new DateValue(year, month, day).ToShortDateString();
		}
	}
}
